/*
 * Holds display state for one item view: displayed, selected and collapsed flags, stored heights,
 * and the editor and child displayers from which CalculateHeight sums a total height.
 */
using System.Collections.ObjectModel;

namespace Common.Logging.RecDiffLog
{
    public class RecItemDisplayStatus
    {
        public bool IsDisplayed
        {
            get { return _IsDisplayed; }
            set
            {
                _IsDisplayed = value;
            }
        }

        public bool Selected
        {
            get { return _Selected; }
            set
            {
                if (value != _Selected)
                    _Selected = value;
            }
        }

        /// <summary>
        /// Adds a base of 20, the editor's height and each child's height; for example an editor of
        /// 100 with children of 30 and 40 gives 190. A null editor or child collection adds
        /// nothing.
        /// </summary>
        public int CalculateHeight()
        {
            var h = 20;
            if (this.EditorView != null)
                h += this.EditorView.Height;
            if (ChildDisplayer != null)
            {
                foreach (var v in ChildDisplayer)
                {
                    h += v.Height;
                }
            }
            return h;
        }
        public bool Collapsed
        {
            get
            {
                return _Collapsed;
            }
            set
            {
                _Collapsed = value;
            }
        }
        bool _Collapsed = false;
        private bool _IsDisplayed = true;
        private bool _Selected = false;

        public int CurrentHeight = 20;
        public int CollapsedHeight = 20;

        public Collection<RecItemDisplayer> ChildDisplayer;

        public RowEditor EditorView;
    }
}
