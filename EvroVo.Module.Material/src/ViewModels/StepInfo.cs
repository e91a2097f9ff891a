/*
 * A step entry for the progress list: a display name from Displayable plus a description and a
 * visibility, both of which raise change notifications on every assignment, even when the value is
 * unchanged.
 */
using EvroVo.Controls.Presentation;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class StepInfo : Displayable
    {
        private string stepDescription;
        public string StepDescription
        {
            get { return stepDescription; }
            set
            { stepDescription = value; OnPropertyChanged(nameof(StepDescription)); }
        }

        private System.Windows.Visibility visibility;
        /// <summary>
        /// 控制dispalyname是否可见
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value;OnPropertyChanged(nameof(Visibility)); }
        }
    }
}
