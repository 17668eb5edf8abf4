// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Shell.MenuEntry (not served): a
// menu entry with its id, parent, text, order and icon.
namespace Agilent.SeriesM80XX.Api.Presentation.Shell
{
    public class MenuEntry
    {
        public MenuEntry(string id, string parentId, string text, string order)
        {
            Id = id;
            ParentId = parentId;
            Text = text;
            Order = order;
        }

        public string Id { get; private set; }

        public string ParentId { get; private set; }

        public string Text { get; private set; }

        public string Order { get; private set; }

        public string IconImageSourceKey { get; set; }
    }
}
