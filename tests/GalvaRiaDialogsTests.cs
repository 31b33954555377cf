using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalvaRia.Properties;
using GalvaRia.UI;
using Shared.UI;
using Xunit;
using UIPromptType = GalvaRia.Model.PromptType;

namespace Tests
{
    /// <summary>The WPF-free rules that the prompt, hide/unhide confirmation and cleanup dialogs rest on.</summary>
    public class GalvaRiaDialogsTests
    {
        /// <summary>Engine prompts that only other platforms raise; the UI has no dialog for them.</summary>
        private static readonly BelleLin.PromptType[] EngineOnlyPrompts =
        {
            BelleLin.PromptType.AllowlistKextDialogShowInstructionsToAllowlist,
            BelleLin.PromptType.KextLoadFailed,
            BelleLin.PromptType.IgnoredItemPrompt,
            BelleLin.PromptType.ChangingMilarenMountVolumeSucceeded,
        };

        [Fact]
        public void EachEnginePromptReachesItsOwnDialogAndOtherPlatformsPromptsAreRefused()
        {
            var converted = new List<UIPromptType>();
            foreach (BelleLin.PromptType engineType in Enum.GetValues(typeof(BelleLin.PromptType)))
            {
                if (EngineOnlyPrompts.Contains(engineType))
                {
                    Assert.Throws<InvalidEnumArgumentException>(() => GalvaRia.Model.Enums.Convert(engineType));
                    continue;
                }

                var uiType = GalvaRia.Model.Enums.Convert(engineType);
                converted.Add(uiType);
                if (Enum.IsDefined(typeof(UIPromptType), engineType.ToString()))
                {
                    Assert.Equal(engineType.ToString(), uiType.ToString());
                }
            }

            // One to one: no two engine prompts open the same dialog.
            Assert.Equal(converted.Count, converted.Distinct().Count());
        }

        [Fact]
        public void ApplyConfirmationHeaderPicksTheSingularAndPluralWordings()
        {
            Assert.Equal(Resources.UnhideOneItem, HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(0, 1));
            Assert.Equal(Resources.UnhideItems.SafeFormat(3), HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(0, 3));
            Assert.Equal(Resources.HideOneItem, HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(1, 0));
            Assert.Equal(Resources.HideItems.SafeFormat(4), HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(4, 0));
            Assert.Equal(Resources.HideOneItemUnhideOneItem, HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(1, 1));
            Assert.Equal(Resources.HideOneItemUnhideItems.SafeFormat(2), HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(1, 2));
            Assert.Equal(Resources.HideItemsUnhideOneItem.SafeFormat(5), HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(5, 1));
            Assert.Equal(Resources.HideItemsUnhideItems.SafeFormat(2, 3), HideUnhideConfirmationPrompt.GetHeaderTextForApplyPrompt(2, 3));
        }

        [Fact]
        public void ApplyConfirmationMessageWarnsForManyItemsAndAddsTheSharedFolderParagraph()
        {
            Assert.Equal(Resources.HideUnhideApplyConfirmationPromptMessage, HideUnhideConfirmationPrompt.GetMessageTextForApplyPrompt(12, 7, 0));
            Assert.Equal(Resources.HideUnhideApplyConfirmationPromptMessageManyItems, HideUnhideConfirmationPrompt.GetMessageTextForApplyPrompt(12, 8, 0));
            Assert.Equal(Resources.HideUnhideApplyConfirmationPromptMessage + "\n\n" + Resources.HideUnhideOneMFOItemMessage,
                HideUnhideConfirmationPrompt.GetMessageTextForApplyPrompt(1, 0, 1));
            Assert.Equal(Resources.HideUnhideApplyConfirmationPromptMessage + "\n\n" + Resources.HideUnhideMultipleMFOItemsMessage,
                HideUnhideConfirmationPrompt.GetMessageTextForApplyPrompt(1, 0, 2));
        }

        [Fact]
        public void CleanupProgressShowsAPercentUntilCompleteAndTellsTheBindings()
        {
            var viewModel = new LandeLinDlgViewModel();
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal(string.Empty, viewModel.PercentText);
            viewModel.ProgressMax = 3;
            viewModel.Progress = 2;
            Assert.Equal("66%", viewModel.PercentText);
            Assert.False(viewModel.Complete);
            Assert.Contains(nameof(LandeLinDlgViewModel.PercentText), changed);
            Assert.Contains(nameof(LandeLinDlgViewModel.Complete), changed);

            viewModel.Progress = 3;
            Assert.True(viewModel.Complete);
            Assert.Equal(string.Empty, viewModel.PercentText);

            // A total that grows again leaves the complete state.
            viewModel.ProgressMax = 10;
            Assert.False(viewModel.Complete);
            Assert.Equal("30%", viewModel.PercentText);

            viewModel.SetComplete();
            Assert.True(viewModel.Complete);
        }
    }
}
