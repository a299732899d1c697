/*
 * Plain data holder of private URL fragments and settable string properties, with no methods.
 */
using Newtonsoft.Json;

namespace ALDEREL.Framework
{
    public class VehicleVINInfo
    {
        string baseUrl = "https://vpic.nhtsa.dot.gov/api/vehicles/decodevinvaluesextended/";
        /// <summary>
        /// Each query fragment ends in an equals sign, so a value can follow it directly.
        /// </summary>
        string formatQuery = "?format=json&modelyear=";
        string yearQuery = "&year=";

        public string vin17 { set; get; }
        public string serviceError { set; get; }
        public string errorMessage { set; get; }

    }
}
