/*
 * Holds the jsonrpc version and id of a reply to a follower deletion.
 */
using Newtonsoft.Json;

namespace GarteVel.Models.Response
{
    public class DeleteFollowerResponse
    {
        public string jsonrpc { get; set; }
        public string Id { get; set; }

    }
}
