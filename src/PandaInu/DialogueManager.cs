/*
 * Opens and closes UI dialogues on three layered canvases. Menu dialogues are cached one per
 * MenuType slot, and pop-up dialogues are kept on a stack. Each prefab is instantiated under a
 * content transform picked by DialogueType. Menu dialogues slide up and fade in when opened, then
 * slide down, fade out and are deactivated rather than destroyed; pop-ups scale and fade, and are
 * destroyed on close. The shared isAnimation flag is true while a tween runs and false in its
 * completion callback; only the menu open and close skip their work while it is set. Menu
 * transitions also switch native ads and ad refresh through IMobileUtility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TelvaBex.MobileUtility;
using DG.Tweening;

namespace TelvaBex.PandaInu
{
    /// <summary>
    /// 管理操作
    /// </summary>
    public class DialogueManager : SingletonMonoBehaviour<DialogueManager>
    {
        /// <summary>
        /// Values index menuDialogues; Num is the slot count, not a menu.
        /// </summary>
        public enum MenuType
        {
            Home,
            ClothesMenu,
            FriendMenu,
            ShopMenu,
            GameMenu,
            Num
        }

        /// <summary>
        /// Picks the parent container through GetUseDialogue.
        /// </summary>
        public enum DialogueType
        {
            BackUI,
            FrontUI,
            MiddleUI
        }

        /// <summary>
        /// Read from DialogueBase.AnimationType; Menu has no case in CloseDialogue, so it falls to
        /// the default and is destroyed at once.
        /// </summary>
        public enum AnimationType
        {
            Menu,
            Dialogue,
            None
        }

        /// <summary>
        /// Pop-ups open from 90% scale to 100% and close from 100% back to 90%.
        /// </summary>
        static readonly float MenuChangeActionScale = 0.9f;
        /// <summary>
        /// Length in seconds of every open and close tween.
        /// </summary>
        static readonly float MenuChangeActionDuration = 0.1f;
        /// <summary>
        /// Slide distance. With a resting y of 0, an open starts at -100 and a close ends at -100
        /// before y is put back to 0.
        /// </summary>
        static readonly float MenuDialogueMoveLength = 100f;

        [SerializeField] GameObject frontCanvas             = null;
        [SerializeField] GameObject middleCanvas            = null;
        [SerializeField] GameObject backCanvas              = null;
        [SerializeField] Transform dialogueContentFrontUI   = null;
        [SerializeField] Transform dialogueContentMiddleUI  = null;
        [SerializeField] Transform dialogueContentBackUI    = null;

        /// <summary>
        /// One cached instance per menu. A slot is null until the first CreateMenuDialogue and is
        /// reused afterwards.
        /// </summary>
        DialogueBase[] menuDialogues = new DialogueBase[(int)MenuType.Num];
        /// <summary>
        /// The top of the stack is the most recently created pop-up, and CloseDialogue always
        /// closes it first.
        /// </summary>
        Stack<DialogueBase> popUpDialogueStack = new Stack<DialogueBase>();
        private ReactiveProperty<bool> isAnimation = new ReactiveProperty<bool>();
        /// <summary>
        /// Never changed by this class, so callers set it before creating or closing a menu
        /// dialogue.
        /// </summary>
        private MenuType selectMenu;

        /// <summary>
        /// Assigning replaces the whole ReactiveProperty, so subscriptions to the previous instance
        /// do not see later changes.
        /// </summary>
        public ReactiveProperty<bool> IsAnimation
        {
            get { return isAnimation; }
            set { isAnimation = value; }
        }

        public MenuType SelectMenu
        {
            get { return selectMenu; }
            set { selectMenu = value; }
        }

        public bool IsMenuTop()
        {
            return SelectMenu == MenuType.Home;
        }

        public void SwitchFrontCanvas(bool isActive)
        {
            frontCanvas.SetActive(isActive);
        }

        public void SwitchBackCanvas(bool isActive)
        {
            backCanvas.SetActive(isActive);
        }

        public void SwichMiddleCanvas(bool isActive)
        {
            middleCanvas.SetActive(isActive);
        }

        public int GetPopUpDialogueCount()
        {
            return popUpDialogueStack.Count;
        }

        /// <summary>
        /// Stack.Peek throws InvalidOperationException when the stack is empty, so check
        /// GetPopUpDialogueCount first.
        /// </summary>
        public DialogueBase GetPopUpTopDialogue()
        {
            return popUpDialogueStack.Peek();
        }

        /// <summary>
        /// Returns null for a menu that was never created, or one cleared by AllDialogueClose.
        /// </summary>
        public DialogueBase GetMenuDialogue(MenuType menuType)
        {
            return menuDialogues[(int)menuType];
        }

        /// <summary>
        /// The dialogue is pushed before any animation. Only the Dialogue type animates; other
        /// types appear at once. This does not check isAnimation.
        /// </summary>
        public void CreatePopUpDialogue(GameObject dialoguePrefab, DialogueType type)
        {
            DialogueBase dialogueBase = CreateDialogue(dialoguePrefab, type);
            popUpDialogueStack.Push(dialogueBase);

            switch (dialogueBase.AnimationType)
            {
                case AnimationType.Dialogue:
                    OpenDialogueAnimation(dialogueBase);
                    break;
            }
        }

        /// <summary>
        /// A cached instance is reused and the prefab is ignored. If a tween is already running,
        /// the open animation is skipped, but a newly created instance is still cached.
        /// </summary>
        public void CreateMenuDialogue(GameObject dialoguePrefab, DialogueType type)
        {
            DialogueBase dialogueBase = GetMenuDialogue(SelectMenu);
            if (dialogueBase == null)
            {
                dialogueBase = CreateDialogue(dialoguePrefab, type);
                menuDialogues[(int)SelectMenu] = dialogueBase;
            }

            OpenMenuAnimation(dialogueBase);
        }

        /// <summary>
        /// Does nothing when the current slot is empty; otherwise the dialogue stays cached.
        /// </summary>
        public void CloseMenuDialogue()
        {
            DialogueBase dialogueBase = GetMenuDialogue(SelectMenu);
            if(dialogueBase == null)
            {
                return;
            }
            CloseMenuAnimation(dialogueBase);
        }

        /// <summary>
        /// Popping happens at once, so the count drops before the close tween finishes.
        /// </summary>
        public void CloseDialogue()
        {
            if (popUpDialogueStack.Count <= 0)
            {
                return;
            }

            DialogueBase dialogueBase = popUpDialogueStack.Pop();

            switch (dialogueBase.AnimationType)
            {
                case AnimationType.Dialogue:
                    CloseDialogueAnimation(dialogueBase);
                    break;
                case AnimationType.None:
                    Destroy(dialogueBase.gameObject);
                    break;
                default:
                    Destroy(dialogueBase.gameObject);
                    break;
            }
        }

        /// <summary>
        /// Destroys every pop-up and cached menu without animation. The stack is cleared after the
        /// loop, because changing it inside the foreach would throw.
        /// </summary>
        public void AllDialogueClose()
        {
            foreach(var dialogue in popUpDialogueStack)
            {
                Destroy(dialogue.gameObject);
            }

            for(int i = 0;i < menuDialogues.Length; i++)
            {
                if (menuDialogues[i] == null)
                {
                    continue;
                }

                Destroy(menuDialogues[i].gameObject);
                menuDialogues[i] = null;
            }

            popUpDialogueStack.Clear();
        }

        /// <summary>
        /// 生成
        /// </summary>
        private DialogueBase CreateDialogue(GameObject dialoguePrefab, DialogueType type)
        {
            Transform parent = GetUseDialogue(type);
            // The prefab's root must carry a DialogueBase, since GetComponent is called on the
            // instance root.
            DialogueBase dialogue = Instantiate(dialoguePrefab, parent).GetComponent<DialogueBase>();
            return dialogue;
        }

        private void OpenMenuAnimation(DialogueBase dialogueBase)
        {
            // Skips the open while any tween is running.
            if(isAnimation.Value)
            {
                return;
            }
            isAnimation.Value = true;

            dialogueBase.gameObject.SetActive(true);
            // Keeps the resting position as the tween target, then moves the dialogue down by
            // MenuDialogueMoveLength and makes it transparent.
            Vector3 movePos = dialogueBase.DialogueRectTransform.anchoredPosition;
            Vector3 startPos = movePos;
            startPos.y -= MenuDialogueMoveLength;
            dialogueBase.DialogueRectTransform.anchoredPosition = startPos;
            dialogueBase.DialogueCanvasGroup.alpha = 0f;
            // Join runs the fade in parallel with the move, and the sequence eases with OutCubic.
            Sequence seq = DOTween.Sequence();
            seq
            .SetEase(Ease.OutCubic)
            .Append(dialogueBase.DialogueRectTransform.DOAnchorPosY(movePos.y, MenuChangeActionDuration))
            .Join(dialogueBase.DialogueCanvasGroup.DOFade(1f, MenuChangeActionDuration))
            .OnComplete(() =>
            {
                seq.
                Complete();

                // Ads turn on only once the menu is fully shown.
                IMobileUtility.Instance.EnableNativeAd(true);
                IMobileUtility.Instance.ResumeAdRefreshAction();

                isAnimation.Value = false;
            });
        }

        private void CloseMenuAnimation(DialogueBase dialogueBase)
        {
            if (isAnimation.Value)
            {
                return;
            }
            isAnimation.Value = true;
            // The native ad is hidden before the slide starts.
            IMobileUtility.Instance.EnableNativeAd(false);

            // Target is 100 units below the current position.
            Vector2 endPos = dialogueBase.DialogueRectTransform.anchoredPosition;
            endPos.y -= MenuDialogueMoveLength;
            Sequence seq = DOTween.Sequence();
            seq
            .SetEase(Ease.OutCubic)
            .Append(dialogueBase.DialogueRectTransform.DOAnchorPosY(endPos.y, MenuChangeActionDuration))
            .Join(dialogueBase.DialogueCanvasGroup.DOFade(0f, MenuChangeActionDuration))
            .OnComplete(() => 
            {
                seq.Complete();

                // Deactivated rather than destroyed, so a later CreateMenuDialogue reuses it.
                dialogueBase.gameObject.SetActive(false);
                IMobileUtility.Instance.StopAdRefreshAction();

                // Adds back the slide distance (for example -100 to 0), so the next open reads the
                // resting position as its target.
                Vector3 movePos = dialogueBase.DialogueRectTransform.anchoredPosition;
                movePos.y += MenuDialogueMoveLength;
                dialogueBase.DialogueRectTransform.anchoredPosition = movePos;

                isAnimation.Value = false;
            });
        }

        /// <summary>
        /// No guard; this sets the flag even if another tween is running.
        /// </summary>
        private void OpenDialogueAnimation(DialogueBase dialogueBase)
        {
            isAnimation.Value = true;

            // Starts transparent at 90% scale, before the sequence grows and fades it in.
            dialogueBase.DialogueCanvasGroup.alpha = 0f;
            dialogueBase.DialogueRectTransform.localScale = Vector3.one * MenuChangeActionScale;
            Sequence seq = DOTween.Sequence();
            seq
            .SetEase(Ease.OutCubic)
            .Append(dialogueBase.DialogueRectTransform.DOScale(1f, MenuChangeActionDuration))
            .Join(dialogueBase.DialogueCanvasGroup.DOFade(1f, MenuChangeActionDuration))
            .OnComplete(() =>
            {
                seq.Complete();

                isAnimation.Value = false;
            });
        }

        private void CloseDialogueAnimation(DialogueBase dialogueBase)
        {
            isAnimation.Value = true;

            Sequence seq = DOTween.Sequence();
            seq
            .SetEase(Ease.OutCubic)
            .Append(dialogueBase.DialogueRectTransform.DOScale(MenuChangeActionScale, MenuChangeActionDuration))
            .Join(dialogueBase.DialogueCanvasGroup.DOFade(0f, MenuChangeActionDuration))
            .OnComplete(() =>
            {
                seq.Complete();

                // Destroyed only after the fade ends; it was already popped from the stack.
                Destroy(dialogueBase.gameObject);
                isAnimation.Value = false;
            });
        }

        private Transform GetUseDialogue(DialogueType type)
        {
            Transform useTransform = null;

            switch (type)
            {
                case DialogueType.BackUI:
                    useTransform = dialogueContentBackUI;
                    break;

                case DialogueType.FrontUI:
                    useTransform = dialogueContentFrontUI;
                    break;

                case DialogueType.MiddleUI:
                    useTransform = dialogueContentMiddleUI;
                    break;

                // Only reached by values cast outside the enum; they fall back to the back layer.
                default:
                    useTransform = dialogueContentBackUI;
                    break;
            }

            return useTransform;
        }
    }
}
