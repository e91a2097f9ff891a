/*
 * Adds to the tree node a paused flag and an empty state whose description text is derived from
 * two flags, all raising change notices.
 */
namespace EvroVo.Domain.Models
{
    public class NodeEx : Node
    {
        private bool isEmpty;
        public bool IsEmpty
        {
            get { return isEmpty; }
            private set { this.SetProperty(ref isEmpty, value); }
        }

        private bool isPause;
        public bool IsPause
        {
            get { return isPause; }
            set { this.SetProperty(ref isPause, value); }
        }

        private string emptyDescription;
        public string EmptyDescription
        {
            get { return emptyDescription; }
            private set { this.SetProperty(ref emptyDescription, value); }
        }

        public void UpdateEmptyState(bool isIdeaEmpty, bool isKeywordEmpty)
        {
            // Empty when either side is empty. The description names both sides, one side, or is
            // an empty string when neither is empty.
            this.IsEmpty = isIdeaEmpty || isKeywordEmpty;

            if (isIdeaEmpty && isKeywordEmpty)
            {
                EmptyDescription = "组下创意和关键词均为空";
            }
            else if (isIdeaEmpty)
            {
                EmptyDescription = "组下创意为空";
            }
            else if (isKeywordEmpty)
            {
                EmptyDescription = "组下关键词为空";
            }
            else
            {
                EmptyDescription = string.Empty;
            }
        }
    }
}
