using System;

namespace X3D
{
	/// <summary>
	/// Object that owns device resources and is informed about device changes
	/// </summary>
	public interface enIDeviceObject
	{
		/// <summary>
		/// Initialize and Delete pair for managed resources; Restore and Invalidate pair for
		/// default-pool resources lost on device reset.
		/// </summary>
		void InitializeDeviceObject( enDevice device ) ;
		void RestoreDeviceObject( enDevice device ) ;
		void InvalidateDeviceObject( enDevice device ) ;
		void DeleteDeviceObject( enDevice device ) ;
	}
}
