namespace EvroVo.Module.Material
{
    public partial class MaterialModule
    {
        /// <summary>
        /// Registers the AdGroupBatchEdit and ChooseGroup dialogs; written in
        /// MaterialModule.PlansGroups.Data.cs, which joins the build with the data layer.
        /// </summary>
        partial void RegisterPlansGroupsDataDialogs();
    }
}
