/*
 * Wraps the follower list of a reply, typed by the caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarteVel.Models.Response
{
    public class FollowerResponse<T>
    {
        public List<T> Followers { get; set; }
    }
}
