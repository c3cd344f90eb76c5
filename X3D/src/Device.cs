/*
 * Declares vertex processing modes, numbered from zero, and a plain holder for an adapter's
 * ordinal, details, Direct3D device type and display mode.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using X3D ;

namespace X3D
{
	public enum enVertexProcessingType
	{
		Software = 0,
		Mixed,
		Hardware,
		PureHardware,
	} ;

    public class enDeviceDescription
    {
        public int AdapterOrdinal ;
        public string AdapterDetails ;
        public Microsoft.DirectX.Direct3D.DeviceType DeviceType ;
        public Microsoft.DirectX.Direct3D.DisplayMode DisplayMode ;
    }

}
