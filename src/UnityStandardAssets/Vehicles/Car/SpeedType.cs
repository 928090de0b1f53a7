/*
 * Chooses the unit for speed: miles or kilometres per hour.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
  internal enum SpeedType
	{
		MPH,
		KPH
	}
}
