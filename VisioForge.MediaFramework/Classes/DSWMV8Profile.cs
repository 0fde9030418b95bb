/*
 * Name, description and Guid of one profile; ApplyProfile matches Name and puts ID.
 */
using System;

namespace VisioForge.MediaFramework.Classes
{
    public class DSWMV8Profile
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Guid ID { get; set; }
    }
}
