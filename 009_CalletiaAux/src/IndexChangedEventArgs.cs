namespace Calletia.Aux
{
    /// <summary>
    /// Carries the previous and new position of a moved or selected item.
    /// </summary>
    public class IndexChangedEventArgs
    {
        public int NewIndex;
        public int OldIndex;

        public IndexChangedEventArgs(int oldIdx, int newidx)
        {
            OldIndex = oldIdx;
            NewIndex = newidx;
        }
    }
}
