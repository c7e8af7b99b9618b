/*
 * Plain data model for a photo gallery. A Photogallery holds its albums, a selected album and a
 * default album id, and both the gallery and each Album carry a Route of string fields.
 */
using System.Collections.Generic;

namespace LMServicePhotogallery.Model
{
    public class Route
    {
        public string edit { get; set; }
        public string preview { get; set; }
        public string image { get; set; }
        public string pageLang { get; set; }
    }

    public class Photogallery
    {
        public Photogallery()
        {
            route = new Route();
            AlbumsButtonVisible = true;
        }

        public int id { get; set; }
        public string name { get; set; }
        public int defaultAlbumId { get; set; }
        public bool AlbumsButtonVisible { get; set; }
        public Album SelectedAlbum { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it stays null until it is assigned.
        /// </summary>
        public List<Album> albums { get; set; }
        
        public Route route { get; set; }
    }

    public class Album
    {
        public int id { get; set; }
        public string name { get; set; }
        public Route route { get; set; }
    }
}
