using System;

namespace EvroVo.Domain.Attribute {
	/// <summary>
	/// 数据库仓储描述
	/// Inherited is false, so an interface deriving from a marked one does not pick up its
	/// repository type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Interface, Inherited = false)]
	public class DBRepositoryAttribute : System.Attribute {
		/// <summary>
		/// Stays at the enum's default value when the parameterless constructor is used and nothing
		/// is set.
		/// </summary>
		public Models.DBRepositoryType RepositoryType { get; set; }

		public DBRepositoryAttribute( ) { }

		/// <summary>
		/// Lets the storage kind be passed by position; repository interfaces here set it as a
		/// named property instead.
		/// </summary>
		public DBRepositoryAttribute(Models.DBRepositoryType repositoryType) {
			RepositoryType = repositoryType;
		}
	}
}
