/*
 * Generic envelope for a service call: Result carries the payload, while Message and Error
 * describe a failure with a code, a message and detail data.
 */
using System.Collections.Generic;
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class ServiceResult<T>
    {
        /// <summary>
        /// Status starts as Success, so a failure shows only when code sets Status explicitly.
        /// </summary>
        public ServiceResult()
        {
            Status = StatusType.Success;
        }
        public StatusType Status { get; set; }
        public string Message { get; set; }
        public T Result { get; set; }
        public ErrorModel Error { get; set; }
    }

    public class ErrorModel
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public ErrorDataModel Data { get; set; }
    }

    public class ErrorDataModel
    {
        public string exception_type { get; set; }
        public List<string> Arguments { get; set; }
        public string Debug { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
    }
}
