/*
 * Internal abstractions over connection, transaction and command, exposing underlying raw objects
 * and execution.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace NORDEREN.DB;

internal interface ITx { object Raw { get; } }
internal interface ICmd { int Exec(); }
internal interface IConn
{
    object Raw { get; }
    ICmd CreateCommand(string sql);
}
