/*
 * Holds detector event detail records for vehicles and temperatures, and the node and result types
 * that cluster discovery returns.
 */
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer
{
	namespace DetectorEventDetails
	{
		public class VehicleInfo : Detail
		{
			/// <summary>
			/// These UNDEFINED initializers run first, but the only constructor then overwrites
			/// every field with its arguments.
			/// </summary>
			public EVehicleClass VehicleClass = EVehicleClass.VC_UNDEFINED;
			public string VehicleColor;
			public string VehicleBrand;
			public string VehicleModel;
			public EHeadlightsStatus HeadlightsStatus = EHeadlightsStatus.HS_UNDEFINED;
			public double VehicleSpeed;

			public VehicleInfo(EVehicleClass vehicleClass, string vehicleColor, string vehicleBrand, string vehicleModel, EHeadlightsStatus headlightsStatus, double vehicleSpeed)
			{
				this.VehicleClass = vehicleClass;
				this.VehicleColor = vehicleColor;
				this.VehicleBrand = vehicleBrand;
				this.VehicleModel = vehicleModel;
				this.HeadlightsStatus = headlightsStatus;
				this.VehicleSpeed = vehicleSpeed;
			}
		}

		public class TemperatureInfo : Detail
		{
			public Temperature Max;
			public Temperature Min;
			public Temperature Avg;

			/// <summary>
			/// Each reading is wrapped in a Temperature with the same unit, so at construction all
			/// three share one unit.
			/// </summary>
			public TemperatureInfo(double max, double min, double avg, ETemperatureUnit unit)
			{
				Max = new Temperature(max, unit);
				Min = new Temperature(min, unit);
				Avg = new Temperature(avg, unit);
			}
		}
	}

	namespace ClusterDiscovery
	{
		public class NgpNode
		{
			public string NodeId { get; set; }
			public string Endpoints { get; set; }
			public string NativeBLEndpoints { get; set; }
		}

		public class Result
		{
			public string ClusterConnectionString { get; set; }
			/// <summary>
			/// Stays null until a caller sets it, because nothing in this class creates the list.
			/// </summary>
			public List<NgpNode> NgpNodes { get; set; }
		}
	}
}
