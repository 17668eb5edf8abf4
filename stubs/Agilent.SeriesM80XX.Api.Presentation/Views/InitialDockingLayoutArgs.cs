// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.InitialDockingLayoutArgs (not
// served): the names of the views a view wants docked left, right, bottom and as documents.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public class InitialDockingLayoutArgs
    {
        private readonly List<string> m_LeftToolViews = new List<string>();
        private readonly List<string> m_RightToolViews = new List<string>();
        private readonly List<string> m_BottomToolViews = new List<string>();
        private readonly List<string> m_DocumentViews = new List<string>();

        public IList<string> LeftToolViews { get { return m_LeftToolViews; } }

        public IList<string> RightToolViews { get { return m_RightToolViews; } }

        public IList<string> BottomToolViews { get { return m_BottomToolViews; } }

        public IList<string> DocumentViews { get { return m_DocumentViews; } }

        public bool IsBottomViewsDocked { get; set; }

        public void AddInitialLeftToolViews(params string[] names) { m_LeftToolViews.AddRange(names); }

        public void AddInitialRightToolViews(params string[] names) { m_RightToolViews.AddRange(names); }

        public void AddInitialBottomToolViews(params string[] names) { m_BottomToolViews.AddRange(names); }

        public void AddInitialDocumentViews(params string[] names) { m_DocumentViews.AddRange(names); }
    }
}
