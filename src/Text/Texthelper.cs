/*
 * Declares a delegate that checks a string and returns a boolean.
 */
using System.Data.Common;
using System.IO.Compression;

namespace NORDEREN.Text;

public delegate bool delegateCheckWrap(string str);
