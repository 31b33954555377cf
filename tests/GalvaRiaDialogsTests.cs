/*
 * Checks, without a window, three rules of the UI models. Every engine prompt type must convert to
 * a distinct UI prompt type, except a listed set that must throw. The cleanup progress view model
 * must format a percent and raise change notifications. The quit view model must show a
 * confirmation only for the logout that keeps files. The third test replaces the shared static
 * EngineFeatures.Features, so it depends on that global state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalvaRia.UI;
using Xunit;
using UIPromptType = GalvaRia.Model.PromptType;

namespace Tests
{
    /// <summary>The WPF-free rules that the engine prompts and the cleanup dialog rest on.</summary>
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
            // Walks every engine prompt value, so a new engine value without a UI mapping fails
            // here.
            foreach (BelleLin.PromptType engineType in Enum.GetValues(typeof(BelleLin.PromptType)))
            {
                if (EngineOnlyPrompts.Contains(engineType))
                {
                    Assert.Throws<InvalidEnumArgumentException>(() => GalvaRia.Model.Enums.Convert(engineType));
                    continue;
                }

                var uiType = GalvaRia.Model.Enums.Convert(engineType);
                converted.Add(uiType);
                // Names are compared only when the UI enum has a member of the same name. Other
                // engine values may map to differently named UI values.
                if (Enum.IsDefined(typeof(UIPromptType), engineType.ToString()))
                {
                    Assert.Equal(engineType.ToString(), uiType.ToString());
                }
            }

            // One to one: no two engine prompts open the same dialog.
            Assert.Equal(converted.Count, converted.Distinct().Count());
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
            // Two of three is about 66.7 percent, and the expected "66%" shows it is cut down
            // rather than rounded to 67.
            Assert.Equal("66%", viewModel.PercentText);
            Assert.False(viewModel.Complete);
            Assert.Contains(nameof(LandeLinDlgViewModel.PercentText), changed);
            Assert.Contains(nameof(LandeLinDlgViewModel.Complete), changed);

            // Progress equal to ProgressMax marks the cleanup complete and empties the percent
            // text.
            viewModel.Progress = 3;
            Assert.True(viewModel.Complete);
            Assert.Equal(string.Empty, viewModel.PercentText);

            // A total that grows again leaves the complete state.
            viewModel.ProgressMax = 10;
            Assert.False(viewModel.Complete);
            // Progress stays at 3, so against the new total of 10 it reads 30%.
            Assert.Equal("30%", viewModel.PercentText);

            // SetComplete forces the complete state even though progress 3 is still below the
            // total of 10.
            viewModel.SetComplete();
            Assert.True(viewModel.Complete);
        }

        [Fact]
        public void OnlyTheLogoutThatOffersToKeepUnsyncedFilesSaysTheyCanBeKept()
        {
            GalvaRia.Model.EngineFeatures.Features = new GalvaRia.Model.EngineFeatures();
            // The constructor's open-file list needs WPF, which Mono lacks; the texts don't.
            var viewModel = (QuitDlgViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(QuitDlgViewModel));
            // The view model was built without running its constructor, so only members that need
            // no constructor-set state can be read here.
            viewModel.QuitAction = QuitDlgViewModel.QuitActionType.PreserveAndLogout;
            Assert.NotEmpty(viewModel.Confirmation);
            var preserveMessage = viewModel.Message;

            // Plain logout clears the confirmation and must show a different message from the
            // keep-files logout.
            viewModel.QuitAction = QuitDlgViewModel.QuitActionType.Logout;
            Assert.Empty(viewModel.Confirmation);
            Assert.NotEqual(preserveMessage, viewModel.Message);
        }
    }
}
