/*
 * Lets an item of type T tell whether another is its child.
 */
namespace NORDEREN.Collections {
    public interface ITreeable<T> {
        bool IsParentOf(T PossibleChild);
    }
}
