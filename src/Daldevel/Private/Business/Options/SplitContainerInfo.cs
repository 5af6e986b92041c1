/*
 * Records a SplitContainer's splitter distance and restores it only when a real value was saved.
 */
using System.Windows.Forms;

namespace Daldevel.Private.Business.Options
{
    /// <summary>
    /// Saved splitter position of a SplitContainer; 0 means never saved.
    /// </summary>
    public class SplitContainerInfo
    {
        private int fSplitterDistance;

        public int SplitterDistance
        {
            get { return fSplitterDistance; }
            set { fSplitterDistance = value; }
        }

        public void LoadToSplitContainer(SplitContainer aSplitContainer)
        {
            // Zero or below is skipped, so the container keeps its own starting position.
            if (fSplitterDistance > 0)
                aSplitContainer.SplitterDistance = fSplitterDistance;
        }

        public void SaveFromSplitContainer(SplitContainer aSplitContainer)
        {
            fSplitterDistance = aSplitContainer.SplitterDistance;
        }
    }
}
