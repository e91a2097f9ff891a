/*
 * Pages a small tree through VirtualTreeViewDataSourceAdapter. The adapter flattens the nodes into
 * rows, where an expanded node is followed by its children and a collapsed node hides them. Count
 * and LoadDataByPiece follow the current IsExpanded flags. Setting a new source raises
 * DataSourceChanged without keeping the scroll position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvroVo.Controls.Virtualize;
using Xunit;

namespace EvroVo.Tests.Controls
{
    public class VirtualTreeViewDataSourceAdapterTests
    {
        [Fact]
        public void PagesTheRowsOfExpandedNodes()
        {
            var a = new Node("A") { IsExpanded = true };
            a.Add(new Node("A1"));
            a.Add(new Node("A2"));
            var b = new Node("B");
            b.Add(new Node("B1"));
            var adapter = new Adapter(new List<Node> { a, b, new Node("C") });

            // The rows are A, A1, A2, B, C; B is collapsed, so B1 is not counted.
            Assert.Equal(5, adapter.Count);
            Assert.Equal(new[] { "A1", "A2", "B" }, Names(adapter, 1, 3));
            // Offset 4 with count 10 yields only C, because the page stops at the last row; offset
            // 5 is past the end and yields nothing.
            Assert.Equal(new[] { "C" }, Names(adapter, 4, 10));
            Assert.Empty(Names(adapter, 5, 10));

            b.IsExpanded = true;
            // Expanding B inserts B1 after it, giving A, A1, A2, B, B1, C.
            Assert.Equal(6, adapter.Count);
            Assert.Equal(new[] { "B", "B1" }, Names(adapter, 3, 2));
        }

        [Fact]
        public void NewSourceIsAnnouncedAndPagedFromTheStart()
        {
            var adapter = new Adapter(null);
            DataSourceChangedEventArgs raised = null;
            adapter.DataSourceChanged += (s, e) => raised = e;

            adapter.SetOrignSource(new List<Node> { new Node("X"), new Node("Y") });

            Assert.NotNull(raised);
            Assert.False(raised.IsKeepScrollPosition);
            Assert.Equal(new[] { "X", "Y" }, Names(adapter, 0, 10));
        }

        private static string[] Names(Adapter adapter, int offset, int count)
        {
            // Blocks on the task's result to get the page as a list of node names.
            return adapter.LoadDataByPiece(offset, count, CancellationToken.None).Result.Cast<Node>().Select(n => n.Name).ToArray();
        }

        private class Adapter : VirtualTreeViewDataSourceAdapter<Node>
        {
            /// <summary>
            /// Rows are compared by reference.
            /// </summary>
            public Adapter(List<Node> source) : base(source, (x, y) => x == y)
            {
            }
        }

        private class Node : ITreeViewItemModel
        {
            private readonly List<Node> children = new List<Node>();

            public Node(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public ITreeViewItemModel Parent { get; private set; }

            public IEnumerable<ITreeViewItemModel> Children => children;

            public bool IsExpanded { get; set; }

            public void Add(Node child)
            {
                child.Parent = this;
                children.Add(child);
            }
        }
    }
}
