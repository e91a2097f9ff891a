using System;

namespace EvroVo.Domain.Attribute {
	/// <summary>
	/// Inherited is false, so an interface deriving from a marked one does not pick up its
	/// repository type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Interface, Inherited = false)]
	public class DBRepositoryAttribute : System.Attribute {
		public Models.DBRepositoryType RepositoryType { get; set; }
	}
}
