/*
 * Wraps a Photogallery for the gallery combo box. ID and Name read from the model, and GetModel
 * returns the same instance. The combo also holds one wrapper around a placeholder gallery with id
 * -1 and an empty name.
 */
using LMServicePhotogallery.Model;

namespace LMServicePhotogallery.ViewModel
{
    public class PhotogalleryViewModel
    {
        private readonly Photogallery photogallery;

        public PhotogalleryViewModel(Photogallery photogallery)
        {
            this.photogallery = photogallery;
        }

        public int ID
        {
            get
            {
                return this.photogallery.id;
            }
        }

        public string Name
        {
            get
            {
                return this.photogallery.name;
            }
        }

        public Photogallery GetModel()
        {
            return this.photogallery;
        }
    }
}
