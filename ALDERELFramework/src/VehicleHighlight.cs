/*
 * Bundles a Vehicle with its model-level and VIN-level feature lists, its specifications and a
 * linked ExternalAppInfo. Each part is assigned by reference through a setter.
 */
namespace ALDEREL.Framework
{
	using System.Collections.Generic;

	public class VehicleHighlight
	{
		private Vehicle _BaseInfo;
		List<VehicleFeature> _ModelFeatures;
		List<VehicleFeature> _VINFeatures;
		List<VehicleSpec> _Specs;
		ExternalAppInfo _ExternalApp;

		public Vehicle BaseInfo {
			get { return _BaseInfo; }
			set {
				_BaseInfo = value;
			}
		}

		public List<VehicleFeature> ModelFeatures {
			get { return _ModelFeatures; }
			set {
				_ModelFeatures = value;
			}
		}

		public List<VehicleFeature> VINFeatures {
			get { return _VINFeatures; }
			set {
				_VINFeatures = value;
			}
		}

		public List<VehicleSpec> Specs {
			get { return _Specs; }
			set {
				_Specs = value;
			}
		}

		public ExternalAppInfo ExternalApp {
			get { return _ExternalApp; }
			set {
				_ExternalApp = value;
			}
		}
	}
}
