namespace NORDEREN.Sys.Cryptography {
public enum CertificateProblem : long {
        // Completed successfully
        CertNone = 0x00000000,

        // Certificate has Expired
        CertExpired = 0x800B0101,

        // Provided certificate is not in the validity period
        CertValidityPeriodNesting = 0x800B0102,

        // Root cert is not a CA
        CertRole = 0x800B0103,

        // Path length constraint exceeded
        CertPathLenConst = 0x800B0104,

        // A certificate contains an unknown critical extension
        CertCritical = 0x800B0105,

        // A certificate being used for a purpose other than its EKU
        // specifies
        CertPurpose = 0x800B0106,

        // Issuer is unknown
        CertIssuerChaining = 0x800B0107,

        // Incorrect certificate signature
        CertMalformed = 0x800B0108,

        // Certificate is from an un-trusted CA
        CertUntrustedRoot = 0x800B0109,

        // Cannot find certificate issuer
        CertChaining = 0x800B010A,

        // Certificate has been revoked or is on the CRL
        CertRevoked = 0x800B010C,

        // Cert Chain is rooted in a Microsoft test PCA
        CertUntrustedTestRoot = 0x800B010D,

        // Could not check for certificate revocation
        //   This may occur if certificate does not contain the CRL information
        //   extension, the CRL File is not available, or a certificate has a
        //   bad signature on the CRL
        CertRevocationFailure = 0x800B010E,

        // Wrong certificate name
        // ----------------------------------------------------------------
        // Net mandates that the certificate must have subject name
        // Common Name (hostname) that matches the hostname exactly or
        // a single level of wildcard match (e.g. *.bar.foo.com matches
        // foo.bar.foo.com but not a.b.bar.foo.com)
        CertCNNoMatch = 0x800B010F,

        // For some enhanced key usages we get one of the following 2
        // errors
        //
        // The certificate is not valid for the requested usage
        CertWrongUsage = 0x800B0110,

        // The certificate is not valid for the requested usage
        CertUntrustedCA = 0x800B0112
    }
}
