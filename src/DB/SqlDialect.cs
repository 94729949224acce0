/*
 * Adapts connections and transactions of both SqlClient libraries to the IConn and ICmd
 * interfaces, so calling code can create and run commands without knowing which provider opened
 * the connection. Each command is created bound to the stored connection and transaction.
 */
using Ms = Microsoft.Data.SqlClient;

namespace NORDEREN.DB
{
    using Sys = System.Data.SqlClient;

    internal sealed class SysConn : IConn
    {
        private readonly Sys.SqlConnection c;
        private readonly Sys.SqlTransaction t;
        public SysConn(Sys.SqlConnection c, Sys.SqlTransaction t)
        {
            this.c = c;
            this.t = t;
        }
        /// <summary>
        /// Raw hands back the provider's own connection object for callers that need the concrete
        /// type.
        /// </summary>
        public object Raw { get => c; }
        public ICmd CreateCommand(string sql) => new SysCmd(new Sys.SqlCommand(sql, c, t));
    }

    internal sealed class SysCmd : ICmd
    {
        private readonly Sys.SqlCommand cmd;
        public SysCmd(Sys.SqlCommand cmd) { this.cmd = cmd; }
        /// <summary>
        /// Returns the number of affected rows as reported by ExecuteNonQuery.
        /// </summary>
        public int Exec() => cmd.ExecuteNonQuery();
    }

    internal sealed class MsConn : IConn
    {
        private readonly Ms.SqlConnection c;
        private readonly Ms.SqlTransaction t;
        public MsConn(Ms.SqlConnection c, Ms.SqlTransaction t)
        {
            this.c = c;
            this.t = t;
        }
        public object Raw { get => c; }
        public ICmd CreateCommand(string sql) => new MsCmd(new Ms.SqlCommand(sql, c, t));
    }

    internal sealed class MsCmd : ICmd
    {
        private readonly Ms.SqlCommand cmd;
        public MsCmd(Ms.SqlCommand cmd) { this.cmd = cmd; }
        public int Exec() => cmd.ExecuteNonQuery();
    }
}
