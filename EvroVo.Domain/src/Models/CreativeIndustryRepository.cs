using System.Collections.Generic;
using System.Data;

namespace EvroVo.Domain.Models
{
    public class CreativeIndustryRepository : Data.Repositories.RepositoryBase<CreativeIndustry>, ICreativeIndustryRepository
    {
        /// <summary>
        /// The name of the backing table
        /// </summary>
        public const string TableName = "CreativeIndustry";

        /// <summary>
        /// Initializes a new instance of the CreativeIndustryRepository class
        /// </summary>
        /// <param name="connection">The backing connection</param>
        public CreativeIndustryRepository(IDbConnection connection)
            : base(connection)
        { }

        /// <summary>
        /// Returns every stored creative industry, unfiltered.
        /// </summary>
        public IEnumerable<CreativeIndustry> GetIndustrys()
        {
            return this.FindItems();
        }



    }
}
