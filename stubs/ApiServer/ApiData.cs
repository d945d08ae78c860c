// Stands in for the maker's web API: the data behind the answers, read from data.json at start and
// then kept in memory.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PeldaRo.Api.Models.CustomerLogs.Add;
using PeldaRo.Api.Models.CustomerTransaction.Add;
using PeldaRo.Api.Models.Enums.List;
using PeldaRo.Api.Models.Vehicle.List;

namespace PeldaRo.ApiServer
{
    /// <summary>
    /// A customer; the password is kept as SHA256.ToHash(password + Salt).
    /// </summary>
    public class Customer
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Salt { get; set; }
        public string PasswordHash { get; set; }
        public List<string> VINs { get; set; } = new List<string>();
    }

    /// <summary>
    /// An enum entry under its parent code.
    /// </summary>
    public class EnumEntry : EnumsItem
    {
        public string ParentCode { get; set; }
    }

    /// <summary>
    /// A calibration file; Path is relative to data.json.
    /// </summary>
    public class StoredFile
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string SpecialFunction { get; set; }
        public string CalibrationNumber { get; set; }
        public float Price { get; set; }
        public string Path { get; set; }
    }

    public class ApiData
    {
        #region "Properties"

        public string About { get; set; }
        public List<Customer> Customers { get; set; } = new List<Customer>();
        public List<EnumEntry> Enums { get; set; } = new List<EnumEntry>();
        public List<VehicleItem> Vehicles { get; set; } = new List<VehicleItem>();
        public List<StoredFile> Files { get; set; } = new List<StoredFile>();
        public List<CustomerTransactionRequestBody> Transactions { get; set; } = new List<CustomerTransactionRequestBody>();
        public List<CustomerLogsRequestBody> Logs { get; set; } = new List<CustomerLogsRequestBody>();

        /// <summary>
        /// The folder data.json was read from.
        /// </summary>
        [JsonIgnore]
        public string Folder { get; set; }

        #endregion
        #region "Methods"

        public static ApiData Load(string dataJsonPath)
        {
            var data = JsonConvert.DeserializeObject<ApiData>(File.ReadAllText(dataJsonPath));
            data.Folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(dataJsonPath));
            return data;
        }

        #endregion
    }
}
