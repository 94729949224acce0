/*
 * A two-way lookup over a dictionary and its inverse. The inverse is built once at construction,
 * so later changes to the passed dictionary do not reach it.
 */
namespace NORDEREN.Collections
{
    public class Symmap<T, U>
    {
        private readonly IDictionary<T, U> dic;
        private readonly IDictionary<U, T> cid;

        public Symmap(IDictionary<T, U> dic)
        {
            if (typeof(T).IsAssignableFrom(typeof(U)) || typeof(U).IsAssignableFrom(typeof(T)))
                throw new InvalidOperationException("T und U dürfen nicht verwandt sein!");
            this.dic = dic;
            cid = dic.Invert();
        }

        public U this[T t] => dic[t];
        public T this[U u] => cid[u];
    }
}
