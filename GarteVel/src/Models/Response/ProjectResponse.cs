/*
 * Wraps a page of records of type T together with a length count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarteVel.Models.Response
{
    public class ProjectResponse<T>
    {

        public int Length { get; set; }
        public List<T> Records { get; set; }
    }
}
