/*
 * Contract for exporting data, with a flag that chooses a by-summary export.
 */
namespace EvroVo.Common.Interfaces
{
    public interface IExport
    {
        void DataExport(bool isBySummary);
    }
}
