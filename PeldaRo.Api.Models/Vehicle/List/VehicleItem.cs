/*
 * One vehicle row in the paged Vehicle/List reply. Module, Brand and Model each arrive as a nested
 * CategoryItem holding an id and a name. FID, Name, Type, Engine and Fuel are text, and R, VR, W
 * and CS are booleans.
 */
namespace PeldaRo.Api.Models.Vehicle.List
{    
    public class VehicleItem
    {                
        public int Id { get; set; }        
        public string FID { get; set; }        
        public string Name { get; set; }        
        public string Type { get; set; }       
        public string Engine { get; set; }        
        public string Fuel { get; set; }        
        public bool R { get; set; }       
        public bool VR { get; set;}        
        public bool W { get; set; }        
        public bool CS { get; set; }
        public CategoryItem Module { get; set; }
        public CategoryItem Brand { get; set; }
        public CategoryItem Model { get; set; }
    }
}
