/*
 * Resolves a path string to an object value for templates.
 */
using System.Data.Common;
using System.Reflection.Metadata;

namespace NORDEREN.Templating;

public interface IDataResolver
{
    object ResolvePath(string path);
}
