/*
 * Wraps an Album for the album combo box. ID and Name read straight from the model, Name is the
 * shown text, and GetModel returns the same Album instance, so changes made through it reach the
 * model.
 */
using LMServicePhotogallery.Model;

namespace LMServicePhotogallery.ViewModel
{
    public class AlbumViewModel
    {
        private readonly Album album;
        
        public AlbumViewModel(Album album)
        {
            this.album = album;
        }

        public int ID
        {
            get
            {
                return this.album.id;
            }
        }

        public string Name
        {
            get
            {
                return this.album.name;
            }
        }

        public Album GetModel()
        {
            return album;
        }
    }
}
