/*
 * Lets a type report whether it holds nothing via IsEmpty.
 */
namespace NORDEREN.Collections {
    public interface IEmpty {
        bool IsEmpty();
    }
}
