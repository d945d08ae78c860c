/*
 * One row of the paged CustomerTransaction/GetFileList reply. Amount is text rather than a number
 * here, and TransactionDate is a DateTime.
 */
using System;

namespace PeldaRo.Api.Models.CustomerTransaction.GetFileList
{    
    public class FileItem
    {                
        public int Id { get; set; }        
        public string FileName { get; set; }               
        public string Amount { get; set; }              
        public string Type { get; set; }        
        public string PaymentId { get; set; }   
        public DateTime TransactionDate { get; set; }   
        public string Status { get; set; }
    }
}
