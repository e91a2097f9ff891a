using System.Collections;

namespace EvroVo.Controls.Behaviors
{
    /// <summary>
    /// What a paste hands to the paste command: the selected rows and the clipboard text.
    /// </summary>
    public class PasteParam
    {
        public IList SelectedItems { get; set; }

        public string Text { get; set; }
    }
}
