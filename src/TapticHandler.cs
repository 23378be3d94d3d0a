using UnityEngine;

public class TapticHandler
{
    private static bool IsSupported
    {
        get
        {
            return TapticPlugin.IOSTaptic.IsSupport();
        }
    }

	public static void Impact(VibrationType force)
	{
#if UNITY_EDITOR
		return;
#endif

		if (!IsSupported)
			return;

		switch (force)
		{
			case VibrationType.Light:
				TapticPlugin.IOSTaptic.Impact(TapticPlugin.ImpactFeedback.Light);
				break;

			case VibrationType.Medium:
				TapticPlugin.IOSTaptic.Impact(TapticPlugin.ImpactFeedback.Midium);
				break;

			case VibrationType.Heavy:
				TapticPlugin.IOSTaptic.Impact(TapticPlugin.ImpactFeedback.Heavy);
				break;

			case VibrationType.Double:
				TapticPlugin.IOSTaptic.Notification(TapticPlugin.NotificationFeedback.Warning);
				break;

			case VibrationType.Triple:
				TapticPlugin.IOSTaptic.Notification(TapticPlugin.NotificationFeedback.Error);
				break;

			case VibrationType.Success:
				TapticPlugin.IOSTaptic.Notification(TapticPlugin.NotificationFeedback.Success);
				break;
		}
	}
}
