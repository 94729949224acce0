/*
 * Declares a file copy progress callback receiving source, destination, state, total size and
 * bytes transferred, returning a continue, cancel, stop or quiet action, plus combinable copy
 * option flags and a string-transforming delegate.
 */
using System;
using System.IO;

namespace NORDEREN.IO;

public delegate CopyFileCallbackAction CopyFileCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred);
public enum CopyFileCallbackAction
{
    Continue = 0x0,
    Cancel = 0x1,
    Stop = 0x2,
    Quiet = 0x3
}

[Flags]
public enum CopyFileOptions
{
    None = 0,
    FailIfDestinationExists = 1,
    Restartable = 2,
    AllowDecryptedDestination = 8,
    All = FailIfDestinationExists | Restartable | AllowDecryptedDestination
}
public delegate string GetStringDelegate(string Input);
