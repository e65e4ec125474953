/*
 * Shapes for leave JSON: a count with LeaveModel records, and a wrapper holding one LeaveDays
 * value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace GarteVel.Models
{
    public class LeaveResponseModel
    {
        public int length { get; set; }
        public List<LeaveModel> records { get; set; }
    }

    public class LeaveResponse
    {
        public LeaveDays value { get; set; }
    }
}
