/*
 * Small numeric helpers: a digit sum, an integer sum, and a mode finder that MainLog uses to get
 * the most common order of magnitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORDEREN.Mathematik
{
    public class Math
    {
        #region definitions

        public delegate U dConvert<T, U>(T t) 
            where T : IConvertible
            where U : IConvertible;

        #endregion

        #region methods

        public static int CrossFoot(int i)
        {
            int rtn = 0;
            // Zero and negative inputs return 0; 472 gives 2 + 7 + 4 = 13.
            while (i > 0)
            {
                rtn += i % 10;
                i /= 10;
            }
            return rtn;
        }

        public static long Sum<T>(T[] values) where T : IConvertible
        {
            long rtn = 0;
            foreach (T v in values)
                rtn += v.ToInt32(null);
            return rtn;
        }

        public static short MainLog<T>(IEnumerable<T> values) where T:IConvertible
        {
            if(values.Count() < 1)
                return 0;
            // Each value maps to floor(log10), so 5, 30 and 70 give 0, 1 and 1, and the result is
            // 1.
            return Modus<T, short>(values, v => (short)System.Math.Floor(System.Math.Log10(Convert.ToDouble(v))));
        }

        public static TErgebnistyp Modus<TListentyp, TErgebnistyp>(IEnumerable<TListentyp> values
            , dConvert<TListentyp, TErgebnistyp> convertMethod) 
            where TErgebnistyp : IConvertible
            where TListentyp : IConvertible
        {
            // Groups the values by converted key and takes the largest group first. On a tie, the
            // group whose first value came earliest wins, and the first value of the winning group
            // is converted again on return.
            var query = from v in values
                        let vl = (convertMethod != null ? (IConvertible)convertMethod(v) : (IConvertible)v)
                        group v by vl into g
                        orderby -g.Count() // negativ nach Anzahl absteigend sortiert
                        select g.FirstOrDefault();
            return convertMethod(query.FirstOrDefault());
        }

        #endregion

    }
}
