using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage("Microsoft.Usage", "CA2202:Objekte nicht mehrmals entsorgen", MessageId = "msg")]
[assembly: SuppressMessage("Microsoft.Design", "CA1062:Überprüfen Sie die Argumente auf die NULL-Referenz.", MessageId = "0#", Scope="member", Target="BJ.Net.Mail.#msg2eml(System.IO.Stream)")]
