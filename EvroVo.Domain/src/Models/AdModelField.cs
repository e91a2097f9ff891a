/*
 * LocalStatus and Status both equal 0, so they compare equal and are indistinguishable.
 */
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Models
{
  public enum AdModelField {
    LocalStatus = 0,
    Status = 0,
  }

}
