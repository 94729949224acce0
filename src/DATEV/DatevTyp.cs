/*
 * Enumerates DATEV field value types with fixed integer codes from one to eight.
 */
using System.Data.Common;
using System.Xml.Serialization;

namespace NORDEREN.DATEV {
    public enum DatevTyp : int {
        Betrag = 1,
        Text = 2 ,
        Zahl = 3,
        Zahl2 = 4,
        Zahl6 = 5 ,
        Konto = 6,
        Datum = 7,
        Datum8=8
    }
}
