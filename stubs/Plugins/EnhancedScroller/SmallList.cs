// Stand-in for EnhancedScroller's SmallList<T>: an array-backed list with Add, AddStart, Count and an indexer.
namespace EnhancedUI
{
    public class SmallList<T>
    {
        T[] m_Data = new T[4];

        public int Count { get; private set; }

        public T this[int i]
        {
            get { return m_Data[i]; }
            set { m_Data[i] = value; }
        }

        public void Add(T item)
        {
            Grow();
            m_Data[Count] = item;
            Count++;
        }

        public void AddStart(T item)
        {
            Grow();
            System.Array.Copy(m_Data, 0, m_Data, 1, Count);
            m_Data[0] = item;
            Count++;
        }

        void Grow()
        {
            if (Count == m_Data.Length)
            {
                System.Array.Resize(ref m_Data, m_Data.Length * 2);
            }
        }
    }
}
