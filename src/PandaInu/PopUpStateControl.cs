/*
 * Runs a queue of menu pop-ups: friend made, story unlocked, review request and tutorial steps,
 * plus an interstitial state. When the state is None, the menu is at its top and no pop-up is
 * open, UpdatePopUpState turns game data into request flags and starts the highest-priority
 * request. Each pop-up goes through three steps: a background layer is created one frame later,
 * the content dialogue is shown with NextPopUpState as its callback, and a close state removes the
 * background one frame later before returning to None. While the background is up, NextPopUpState
 * chains further pending requests straight into content states.
 */
using UnityEngine;
using System;
using UniRx;

namespace TelvaBex.PandaInu
{
    public class PopUpStateControl : MonoBehaviour
    {
        [SerializeField] GameObject newFriendMakeDialogue;
        [SerializeField] GameObject storyUnlockDialogue;
        [SerializeField] GameObject layoutBackGroundDialogue;
        [SerializeField] GameObject reviewDialogue;
        [SerializeField] GameObject tutorialDialogue;
        [SerializeField] FriendIconDataList friendIconDataList;
        [SerializeField] TutorialSpriteData tutorialSpriteData;

        /// <summary>
        /// Localization key for the message in the new-friend dialogue, looked up each time that
        /// dialogue opens.
        /// </summary>
        static readonly string NewFriendMakeFinishTextKey = @"new_friend_make_finish_text";

        /// <summary>
        /// Only SetPopUpState writes this, and it starts at None, the enum's default value.
        /// </summary>
        PopUpState popUpState;

        /// <summary>
        /// Pending requests. The check methods only ever set these to true, and each is cleared
        /// only when the state machine starts it, so a request passed over for a higher-priority
        /// one survives to a later check.
        /// </summary>
        bool isRequestShowStoryUnlockLayer;
        bool isRequestShowNewFriendMakeFinishLayer;
        bool isRequestShowReviewDialogLayer;
        bool isRequestShowTutorialLayer;
        bool isRequestShowInterstitial;
        bool isRequestFinishADGInterstitial;

        int finishADGInterstitialCount;
        /// <summary>
        /// Index found by the last successful CheckFriendAndStoryUnlock; it picks both the friend
        /// icon and the story to open. It keeps its old value when no match is found.
        /// </summary>
        int friendAndStoryIdx;

        public PopUpState PopUpStates { get { return popUpState; } }
        public bool IsRequestFinishADGInterstitial { get { return isRequestFinishADGInterstitial; } set { isRequestFinishADGInterstitial = value; } }
        public int FinishADGInterstitialCount { get { return finishADGInterstitialCount; } set { finishADGInterstitialCount = value; } }

        /// <summary>
        /// Each dialogue kind has a background-show, content and background-close state.
        /// ShowInterstitial has no content or close step and goes back to None through
        /// NextPopUpState's default case.
        /// </summary>
        public enum PopUpState
        {
            None,
            ShowNewFriendMakeFinishBG,
            ShowNewFriendMakeFinish,
            CloseNewFriendMakeFinishBG,
            ShowStoryUnlockBG,
            ShowStoryUnlock,
            CloseStoryUnlockBG,
            ShowReviewDialogBG,
            ShowReviewDialog,
            CloseReviewDialogBG,
            ShowTutorialBG,
            ShowTutorial,
            CloseTutorialBG,
            ShowInterstitial,
        }

        /// <summary>
        /// Tutorial steps in display order; the int value is compared with
        /// GameData.ShowedTutorialIndex and also selects the tutorial message key and sprite.
        /// </summary>
        enum TutorialIndex
        {
            Tap,
            Swipe,
            ClothesLevelup,
            WordBallEmpty,
            Rearrange,
        }

        public void PopUpStateInitialize()
        {
        }

        /// <summary>
        /// Only the None state acts here, so a running sequence is never restarted. At most one
        /// request starts per call, in the fixed priority new friend, story unlock, review,
        /// tutorial, interstitial.
        /// </summary>
        public void UpdatePopUpState()
        {
            switch (popUpState)
            {
                case PopUpState.None:
                    {
                        // タップ前なら
                        if (!DialogueManager.Instance.IsMenuTop()) return;

                        // ポップアップ表示中なら
                        if (DialogueManager.Instance.GetPopUpDialogueCount() > 0) return;

                        // Requests are refreshed only after both guards pass, so nothing is queued
                        // while a pop-up is open.
                        CheckFriendAndStoryUnlock();
                        CheckTutorial();

                        // Only the started flag is cleared; for example a new friend at index 2
                        // also leaves the story and review flags set, and NextPopUpState picks
                        // those up later while the background stays open.
                        if (isRequestShowNewFriendMakeFinishLayer)
                        {
                            SetPopUpState(PopUpState.ShowNewFriendMakeFinishBG);
                            isRequestShowNewFriendMakeFinishLayer = false;
                            return;
                        }
                        if (isRequestShowStoryUnlockLayer)
                        {
                            SetPopUpState(PopUpState.ShowStoryUnlockBG);
                            isRequestShowStoryUnlockLayer = false;
                            return;
                        }
                        if (isRequestShowReviewDialogLayer)
                        {
                            SetPopUpState(PopUpState.ShowReviewDialogBG);
                            isRequestShowReviewDialogLayer = false;
                            return;
                        }
                        if (isRequestShowTutorialLayer)
                        {
                            SetPopUpState(PopUpState.ShowTutorialBG);
                            isRequestShowTutorialLayer = false;
                            return;
                        }
                        if (isRequestShowInterstitial)
                        {
                            SetPopUpState(PopUpState.ShowInterstitial);
                            isRequestShowInterstitial = false;
                            return;
                        }

                        // Reached only when no request is pending, so the boost inducement check
                        // never runs in the same call that starts a pop-up.
                        GameData.Instance.CheckBoostInducementStart();
                        break;
                    }
            }
        }

        /// <summary>
        /// Advances the sequence. It is called by the one-frame timers of the background states and
        /// handed as the callback to each content dialogue. Background-show states move to their
        /// content state, content states first look for further requests, and every other state
        /// goes to None.
        /// </summary>
        public void NextPopUpState()
        {
            switch (popUpState)
            {
                case PopUpState.ShowNewFriendMakeFinishBG:
                    {
                        SetPopUpState(PopUpState.ShowNewFriendMakeFinish);
                        break;
                    }
                case PopUpState.ShowStoryUnlockBG:
                    {
                        SetPopUpState(PopUpState.ShowStoryUnlock);
                        break;
                    }
                case PopUpState.ShowReviewDialogBG:
                    {
                        SetPopUpState(PopUpState.ShowReviewDialog);
                        break;
                    }
                case PopUpState.ShowTutorialBG:
                    {
                        SetPopUpState(PopUpState.ShowTutorial);
                        break;
                    }
                // Requests are checked again here so follow-up pop-ups reuse the background
                // already on screen instead of closing and reopening it.
                case PopUpState.ShowNewFriendMakeFinish:
                case PopUpState.ShowStoryUnlock:
                case PopUpState.ShowReviewDialog:
                case PopUpState.ShowTutorial:

                    CheckFriendAndStoryUnlock();
                    CheckTutorial();

                    // Same priority as UpdatePopUpState without the interstitial. A content state
                    // may move to itself, for example a second tutorial step right after the
                    // first, and EnterPopUpState then builds a fresh dialogue.
                    if (isRequestShowNewFriendMakeFinishLayer)
                    {
                        SetPopUpState(PopUpState.ShowNewFriendMakeFinish);
                        isRequestShowNewFriendMakeFinishLayer = false;
                        return;
                    }
                    if (isRequestShowStoryUnlockLayer)
                    {
                        SetPopUpState(PopUpState.ShowStoryUnlock);
                        isRequestShowStoryUnlockLayer = false;
                        return;
                    }
                    if (isRequestShowReviewDialogLayer)
                    {
                        SetPopUpState(PopUpState.ShowReviewDialog);
                        isRequestShowReviewDialogLayer = false;
                        return;
                    }
                    if (isRequestShowTutorialLayer)
                    {
                        SetPopUpState(PopUpState.ShowTutorial);
                        isRequestShowTutorialLayer = false;
                        return;
                    }

                    // With nothing left, the close state matches the last content shown, not the
                    // first; all four close states behave the same in EnterPopUpState.
                    switch (popUpState)
                    {
                        case PopUpState.ShowNewFriendMakeFinish:
                            {
                                SetPopUpState(PopUpState.CloseNewFriendMakeFinishBG);
                                break;
                            }
                        case PopUpState.ShowStoryUnlock:
                            {
                                SetPopUpState(PopUpState.CloseStoryUnlockBG);
                                break;
                            }
                        case PopUpState.ShowReviewDialog:
                            {
                                SetPopUpState(PopUpState.CloseReviewDialogBG);
                                break;
                            }
                        case PopUpState.ShowTutorial:
                            {
                                SetPopUpState(PopUpState.CloseTutorialBG);
                                break;
                            }
                        default:
                            {
                                SetPopUpState(PopUpState.None);
                                break;
                            }
                    }
                    break;
                // Close-background states, ShowInterstitial and None all end here and go to None.
                default:
                    {
                        SetPopUpState(PopUpState.None);
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the tutorial request when the condition for the next unseen step holds. An index
        /// past Rearrange matches no case, so no further tutorial is requested. The Tap step has no
        /// condition and is requested on the first check.
        /// </summary>
        void CheckTutorial()
        {
            switch (GameData.Instance.ShowedTutorialIndex)
            {
                case (int)TutorialIndex.Tap:
                    {
                        // いきなり出す
                        isRequestShowTutorialLayer = true;
                        break;
                    }
                case (int)TutorialIndex.Swipe:
                    {
                        // For example, with a stored threshold of 10, the swipe step waits for the
                        // eleventh tap of the session.
                        if (GameData.Instance.SessionTapCount > GameData.Instance.Storage.tutorialTapCount)
                        {
                            isRequestShowTutorialLayer = true;
                        }
                        break;
                    }
                case (int)TutorialIndex.ClothesLevelup:
                    {
                        // Only the first clothes entry is checked.
                        if (IsCanLevelUpClothes(0))
                        {
                            isRequestShowTutorialLayer = true;
                        }
                        break;
                    }
                case (int)TutorialIndex.WordBallEmpty:
                    {
                        if (GameData.Instance.WordBallEmptyCount > GameData.Instance.Storage.tutorialWordBallEmptyCount)
                        {
                            isRequestShowTutorialLayer = true;
                        }
                        break;
                    }
                case (int)TutorialIndex.Rearrange:
                    {
                        // Requested once the first friend is owned.
                        if (GameData.Instance.FriendDataArray[0].Have.Value)
                        {
                            isRequestShowTutorialLayer = true;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Exit runs for the old state and Enter for the new one before the field changes, so code
        /// run synchronously inside Enter still sees the previous state. This is why the background
        /// states defer their NextPopUpState call by a frame.
        /// </summary>
        void SetPopUpState(PopUpState state)
        {
            ExitPopUpState(popUpState);
            EnterPopUpState(state);
            popUpState = state;
        }


        /// <summary>
        /// Hold the pending one-frame timers. Clear disposes any timer that has not fired yet, so
        /// entering another background state cancels the earlier callback, leaving at most one show
        /// timer and one close timer pending.
        /// </summary>
        UniRx.CompositeDisposable showDialogBGDisposable = new UniRx.CompositeDisposable();
        UniRx.CompositeDisposable closeDialogBGDisposable = new UniRx.CompositeDisposable();

        void EnterPopUpState(PopUpState state)
        {
            switch (state)
            {
                case PopUpState.ShowNewFriendMakeFinishBG:
                case PopUpState.ShowStoryUnlockBG:
                case PopUpState.ShowReviewDialogBG:
                case PopUpState.ShowTutorialBG:
                    {
                        showDialogBGDisposable.Clear();
                        Observable.TimerFrame(1).Subscribe(_ =>
                        {
                            DialogueManager.Instance.CreatePopUpDialogue(layoutBackGroundDialogue, DialogueManager.DialogueType.FrontUI);
                            NextPopUpState();
                        }).AddTo(showDialogBGDisposable);
                        break;
                    }
                case PopUpState.CloseNewFriendMakeFinishBG:
                case PopUpState.CloseStoryUnlockBG:
                case PopUpState.CloseReviewDialogBG:
                case PopUpState.CloseTutorialBG:
                    {
                        closeDialogBGDisposable.Clear();
                        Observable.TimerFrame(1).Subscribe(_ =>
                        {
                            DialogueManager.Instance.CloseDialogue();
                            NextPopUpState();
                        }).AddTo(closeDialogBGDisposable);
                        break;
                    }
                case PopUpState.ShowNewFriendMakeFinish:
                    {
                        // Friend and story content both use the index stored by the last
                        // CheckFriendAndStoryUnlock.
                        ShowNewFriendMakeFinishLayer(friendAndStoryIdx);
                        break;
                    }
                case PopUpState.ShowStoryUnlock:
                    {
                        ShowStoryUnLockLayer(friendAndStoryIdx);                        
                        break;
                    }
                case PopUpState.ShowReviewDialog:
                    {
                        ShowReviewDialog();
                        break;
                    }
                case PopUpState.ShowTutorial:
                    {
                        ShowTutorial();
                        break;
                    }
                case PopUpState.ShowInterstitial:
                    {
                        ShowADGInterstitial();
                        break;
                    }
            }
        }   

        void ExitPopUpState(PopUpState popUpState)
        {
        }

        #region Init

        /// <summary>
        /// Finds the lowest index below storyValidMax whose friend is owned but whose story is not,
        /// and requests that story's unlock. It also requests the new-friend dialogue if that
        /// friend's dialogue was not yet shown, and the review dialogue from index 2 on unless
        /// reviews are disabled. Only the first match is handled per call.
        /// </summary>
        void CheckFriendAndStoryUnlock()
        {
            for (int i = 0; i < GameData.Instance.Storage.storyValidMax; i++)
            {
                if (!GameData.Instance.StoryDataArray[i].Have && GameData.Instance.FriendDataArray[i].Have.Value)
                {
                    isRequestShowStoryUnlockLayer = true;
                    if (!GameData.Instance.FriendDataArray[i].IsShowedNewDialog)
                    {
                        isRequestShowNewFriendMakeFinishLayer = true;
                    }
                    if (i >= 2 && !GameData.Instance.IsDisableReviewDialog)
                    {
                        isRequestShowReviewDialogLayer = true;
                    }
                    friendAndStoryIdx = i;
                    break;
                }
            }
        }

        void ShowNewFriendMakeFinishLayer(int friendIdx)
        {
            // Marked before the dialogue is shown, so later checks no longer request this friend's
            // dialogue.
            GameData.Instance.FriendDataArray[friendIdx].IsShowedNewDialog = true;
            DialogueManager.Instance.CreatePopUpDialogue(newFriendMakeDialogue, DialogueManager.DialogueType.FrontUI);            
            // The control is read from the top pop-up dialogue right after one is created.
            NewFriendMakeFinishDialogueControl control = DialogueManager.Instance.GetPopUpTopDialogue().GetComponent<NewFriendMakeFinishDialogueControl>();
            string message = LocalizeRepository.Instance.GetLocalizeText(NewFriendMakeFinishTextKey);
            Sprite sprite = friendIconDataList.list[friendIdx].icon;
            control.SetDialogueParamater(sprite, message, NextPopUpState);
        }

        void ShowStoryUnLockLayer(int storyIdx)
        {
            // The story is opened and the SNS boost inducement requested before the dialogue is
            // built.
            GameData.Instance.OpenStory(storyIdx);
            GameData.Instance.RequestSNSBoostInducement();
            DialogueManager.Instance.CreatePopUpDialogue(storyUnlockDialogue, DialogueManager.DialogueType.FrontUI);            
            DialogueManager.Instance.GetPopUpTopDialogue().GetComponent<StoryUnlockDialogueControl>().CreateStoryItemNode(storyIdx, NextPopUpState);
        }

        void ShowReviewDialog()
        {
            DialogueManager.Instance.CreatePopUpDialogue(reviewDialogue, DialogueManager.DialogueType.FrontUI);
            DialogueManager.Instance.GetPopUpTopDialogue().GetComponent<ReviewDialogueControl>().CreateReviewDialogue(NextPopUpState);
        }

        void ShowTutorial()
        {
            DialogueManager.Instance.CreatePopUpDialogue(tutorialDialogue, DialogueManager.DialogueType.FrontUI);
            TutorialDialogueControl control = DialogueManager.Instance.GetPopUpTopDialogue().GetComponent<TutorialDialogueControl>();
            // The index is read before the increment below; for example, index 1 shows key
            // tutorial_msg_1 with sprite 1 and leaves index 2 for the next CheckTutorial.
            int index = GameData.Instance.ShowedTutorialIndex;
            string textKey = string.Format(@"tutorial_msg_{0}", index);
            string message = LocalizeRepository.Instance.GetLocalizeText(textKey);
            control.CreateTutorialDialogue(message, tutorialSpriteData.tutorialSprites[index], NextPopUpState);
            GameData.Instance.ShowedTutorialIndex++;
        }

        void ShowADGInterstitial()
        {
        }

        /// <summary>
        /// True when held production covers the entry's level-up amount and its level is below the
        /// stored maximum; for example, production 500, amount 300 and level 4 of max 10 give true,
        /// while level 10 gives false.
        /// </summary>
        bool IsCanLevelUpClothes(int arrayIndex)
        {
            ClothesData clothesData = GameData.Instance.ClothesDataArray[arrayIndex];
            return GameData.Instance.CurrentHoldProduction >= clothesData.LevelUpEffectedAmount && clothesData.Level.Value < GameData.Instance.Storage.clothesLevelMax;
        }
        #endregion
    }
}
