/*
 * Id, type and name of one entry in the File/List page.
 */
namespace PeldaRo.Api.Models.File.List
{    
    public class FileItem
    {                
        public int Id { get; set; }        
        public string Type { get; set; }               
        public string Name { get; set; }        
    }
}
