/*
 * Upgrade progress markers: Not is 0 and the default, Common 1, Ad 2.
 */
namespace EvroVo.Domain.Models {
  public enum DBUpgradeProgress {
    Not,
    Common,
    Ad
  }
}
