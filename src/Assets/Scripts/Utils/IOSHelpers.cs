/*
 * Copies the device's physical orientation to the screen orientation, but only for the two
 * landscape readings. Portrait, face-up, face-down and unknown readings leave the screen
 * orientation as it is.
 */
using UnityEngine;

public static class IOSHelpers
{
    static ScreenOrientation
    GetIPhoneScreenOrientation(DeviceOrientation orientation)
    {
        switch (orientation)
        {
			case DeviceOrientation.PortraitUpsideDown:
					return ScreenOrientation.PortraitUpsideDown;
			case DeviceOrientation.LandscapeLeft:
				return ScreenOrientation.LandscapeLeft;
			case DeviceOrientation.LandscapeRight:
					return ScreenOrientation.LandscapeRight;
			case DeviceOrientation.Portrait:
            	return ScreenOrientation.Portrait;
            // This branch is reached only for readings with no screen counterpart, such as face
            // up, face down or unknown, and UpdateScreenOrientation never passes these.
            default:
                return ScreenOrientation.LandscapeLeft;
        }   
    }

    public static void UpdateScreenOrientation()
    {
        DeviceOrientation deviceOrientation = Input.deviceOrientation;
        if (deviceOrientation == DeviceOrientation.LandscapeLeft || deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            Screen.orientation = GetIPhoneScreenOrientation(deviceOrientation);
        }
    }
}
