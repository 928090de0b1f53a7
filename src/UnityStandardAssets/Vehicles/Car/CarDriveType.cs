/*
 * Chooses which wheels are driven: front, rear or all four.
 */
namespace UnityStandardAssets.Vehicles.Car
{
  internal enum CarDriveType
	{
		FrontWheelDrive,
		RearWheelDrive,
		FourWheelDrive
	}
}
