/*
 * Builds an in-memory tree of regions from the Area table and looks up areas by code. GetRegions
 * makes a root node for each level-0 area. It attaches every other area under the node whose ID
 * equals its ParentAreaCode, found by the depth-first FindNode, and finally calls Initialize on
 * each root.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Models
{
    public class AreaRepository : Data.Repositories.RepositoryBase<Area>, IAreaRepository
    {
        public const string TableName = "Area";

        public AreaRepository(System.Data.IDbConnection connection)
            : base(connection)
        { }


        #region members


        /// <summary>
        /// Depth-first search that returns the first node in the subtree whose ID matches, or null
        /// when none does or the parent is null.
        /// </summary>
        private Node FindNode(Node tnParent, int id)
        {
            if (tnParent == null) return null;
            if (tnParent.ID == id) return tnParent;
            Node node = null;
            if (tnParent.Children != null)
            {
                foreach (var nodeChild in tnParent.Children)
                {
                    node = FindNode(nodeChild, id);
                    if (node != null)
                    {
                        break;
                    }
                }
            }
            return node;
        }

        public IEnumerable<Node> GetRegions(bool updateChildren = true, bool updateParent = true)
        {
            var areas = FindItems();
            var rootNodes = new List<Node>();
            foreach (var area in areas)
            {
                if (area.AreaLevel == 0)
                {
                    rootNodes.Add(new Node()
                    {
                        ID = area.AreaCode,
                        Name = area.AreaName,
                        Tag = area.AreaLevel,
                        Children = new System.Collections.ObjectModel.ObservableCollection<Node>(),
                        UpdateChildren = updateChildren,
                        UpdateParent = updateParent,
                    });
                    continue;
                }
                // A parent must already be in the tree when its child is read, so the result
                // depends on the order FindItems returns. A child whose parent is not yet found is
                // left out of the tree.
                Node node = null;
                foreach (var item in rootNodes)
                {
                    node = FindNode(item, area.ParentAreaCode);
                    if (node != null) break;
                }
                if (node != null)
                {
                    if (node.Children == null) node.Children = new System.Collections.ObjectModel.ObservableCollection<Node>();
                    // For example, an area with ParentAreaCode 11 is added to the Children of
                    // whichever node has ID 11, whether that node is a root or deeper.
                    node.Children.Add(new Node()
                    {
                        ID = area.AreaCode,
                        Name = area.AreaName,
                        Tag = area.AreaLevel,
                        Children = new System.Collections.ObjectModel.ObservableCollection<Node>(),
                        UpdateChildren = updateChildren,
                        UpdateParent = updateParent,
                    });
                }
            }

            foreach (var node in rootNodes)
            {
                node.Initialize();
            }
            return rootNodes;
        }

        public List<Area> GetRegions(List<int> ids)
        {
            // Dapper expands the list in @IDs into the IN clause, and the rows come back sorted by
            // AreaCode.
            return dbConnection.Query<Area>
                ("Select * From Area Where AreaCode in @IDs order by AreaCode",
                new { IDs = ids }).ToList();
        }

        #endregion


    }
}
