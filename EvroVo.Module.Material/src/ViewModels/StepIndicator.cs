/*
 * Tracks download progress as a MaterialDownloadStep and keeps a growing list of step entries for
 * display; GotoStep is the only way to advance, and it refreshes the bound summary and rate.
 */
using EvroVo.Common.Extensions;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using NewLife;

namespace EvroVo.Module.Material.ViewModels
{
    public class StepIndicator: BindableBase
    {
        /// <summary>
        /// The step's numeric value divided by totalStepsCount, which is one less than the number
        /// of enum members; with five members, a step valued 2 gives 2/4 = 0.5.
        /// </summary>
        public double ProcorssRate => (double)(int)currentStep / totalStepsCount;
        public MaterialDownloadStep CurrentStep=> currentStep;
        /// <summary>
        /// Fail shows only its description, without the "n/total" counter.
        /// </summary>
        public string CurrentStepSummary => currentStep!=MaterialDownloadStep.Fail? $"{(int)currentStep}/{totalStepsCount} {currentStep.GetDescription()}":MaterialDownloadStep.Fail.GetDescription();

        MaterialDownloadStep currentStep;
        int totalStepsCount = Enum.GetValues(typeof(MaterialDownloadStep)).Length - 1;

        public ObservableCollection<StepInfo> DisplayStepDetails { get; set; } = new ObservableCollection<StepInfo>();

        public StepInfo GotoStep(MaterialDownloadStep step, string description=null, Visibility visibility = Visibility.Visible,IEnumerable<StepInfo> subDetails=null)
        {
            currentStep = step;
            StepInfo msgForDownload = new StepInfo(){DisplayName=step.GetDescription(),StepDescription=description,Visibility= visibility };
            DisplayStepDetails.Add(msgForDownload);
            if(subDetails!=null)
            {
                DisplayStepDetails.AddRange(subDetails);
            }
           
            RaisePropertyChanged(nameof(CurrentStepSummary));
            RaisePropertyChanged(nameof(ProcorssRate));
            // Returned so that the caller can later change this entry's description or visibility
            // in place.
            return msgForDownload;
        }
    }

    

}
