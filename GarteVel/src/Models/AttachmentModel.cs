/*
 * Describes one attachment and builds its image URLs from Id under Configuration.APIImagePath,
 * passing each through ToSessionApplied.
 */
using GarteVel.Helpers;

namespace GarteVel.Models
{
    public class AttachmentModel
    {
        public AttachmentModel()
        {
           
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Filename { get; set; }

        public string Mimetype { get; set; }

        /// <summary>
        /// For Id 42 the URL before ToSessionApplied is "{APIImagePath}/42/200x200?crop=True", a
        /// 200x200 crop variant.
        /// </summary>
        public string CropUrl 
        { 
            get { return $"{Configuration.APIImagePath}/{this.Id}/200x200?crop=True".ToSessionApplied(); } 
        }

        public string Url 
        { 
            get { return $"{Configuration.APIImagePath}/{this.Id}".ToSessionApplied(); } 
        }
    }
}
