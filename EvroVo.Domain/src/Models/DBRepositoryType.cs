/*
 * Repository kinds for DBRepositoryAttribute; an attribute left unset holds Common, value 0.
 */
namespace EvroVo.Domain.Models {
	public enum DBRepositoryType {
		Common,
		MaterialData
	}
}
