/*
 * Registers GeofenceDelegate with the geofence plugin once per Android process start, before any
 * activity is created.
 */
using Android.App;
using Android.Runtime;
using Plugin.Geofence;
using System;
using Talsafen.Delegates;

namespace Talsafen.Droid
{
    [Application]
    public class KickbackApplication : Application
    {
		public KickbackApplication(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			
		}

		public override void OnCreate()
		{
			base.OnCreate();
			CrossGeofence.Initialize<GeofenceDelegate>();
		}
	}
}
