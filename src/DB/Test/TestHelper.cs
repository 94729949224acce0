/*
 * Lets unit tests intercept database calls: a test sets the static callbacks, and the
 * ExecuteNonQueryEx and Fill extension methods on IDbConnection forward their arguments to them.
 * The callbacks are static fields and therefore shared by everything in the process, so a test
 * should set them before the call under test and reset them afterwards.
 */
using System;
using System.Data;

namespace NORDEREN.DB.Test
{
    /// <summary>
    /// Hilfsmechanismus für Unit-Tests, bei dem die SQL-Helper-Methoden
    /// extern umgeleitet werden können. Von Produktiv-Code nicht referenzieren!
    /// </summary>
    public static class TestHelper
    {
        /// <summary>
        /// Rückruf für ExecuteNonQueryEx, parametrisiert mit dem Command-String und Parametern.
        /// </summary>
        public static Action<IDbConnection, string, IDbTransaction, object[]> ExecuteNonQueryExCallback;

        /// <summary>
        /// Rückruf für Fill.
        /// </summary>
        public static Func<IDbConnection, string, IDbTransaction, object[], DataTable> FillCallback;

        /// <summary>
        /// Leitet den Aufruf an <see cref="ExecuteNonQueryExCallback"/> weiter.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sql"></param>
        /// <param name="transaction"></param>
        /// <param name="parameters"></param>
        public static void ExecuteNonQueryEx(this IDbConnection connection, string sql, IDbTransaction transaction, params object[] parameters)
        {
            // Without a callback the call does nothing, so no database is touched.
            ExecuteNonQueryExCallback?.Invoke(connection, sql, transaction, parameters);
        }

        /// <summary>
        /// Leitet den Aufruf an <see cref="FillCallback"/> weiter, ohne Rückruf wird eine leere Tabelle geliefert.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sql"></param>
        /// <param name="transaction"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DataTable Fill(this IDbConnection connection, string sql, IDbTransaction transaction,params object[] parameters)
        {
            // Without a callback an empty DataTable is returned rather than null, so callers can
            // iterate its rows without a null check.
            return FillCallback != null ? FillCallback(connection, sql, transaction, parameters) : new DataTable();
        }
    }
}
