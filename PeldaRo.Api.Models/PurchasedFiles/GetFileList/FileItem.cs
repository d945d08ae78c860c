/*
 * One row of the PurchasedFiles/GetFileList page; Price is a float, and Action is a boolean flag.
 */
namespace PeldaRo.Api.Models.PurchasedFiles.GetFileList
{    
    public class FileItem
    {                
        public int Id { get; set; }        
        public string Name { get; set; }               
        public float Price { get; set; }              
        public bool Action { get; set; }        
        public int CustomerId { get; set; }
    }
}
