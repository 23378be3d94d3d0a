// Stand-in for VoxelBusters.NativePlugins (the native share sheet): plain. ShowView records the
// sheet and its completion; nothing is shown, and the completion runs only when the host or a test
// calls NPBinding.Sharing.Finish (as the player closing the sheet). Written from the game's calls.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public class ShareSheet
    {
        public string Text { get; set; }
        public Texture2D Image { get; private set; }

        public void AttachImage(Texture2D image) { Image = image; }
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult result);

        SharingCompletion pending;

        /// <summary>The sheet of the last ShowView call.</summary>
        public ShareSheet LastSheet { get; private set; }

        public void ShowView(ShareSheet sheet, SharingCompletion onCompletion)
        {
            LastSheet = sheet;
            pending = onCompletion;
        }

        /// <summary>Called by the host or a test: the player closes the open sheet; its completion runs once.</summary>
        public void Finish(eShareResult result)
        {
            SharingCompletion completion = pending;
            pending = null;
            if (completion == null) return;
            try { completion(result); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class NPBinding
    {
        public static readonly UI UI = new UI();
        public static readonly Sharing Sharing = new Sharing();
    }
}
