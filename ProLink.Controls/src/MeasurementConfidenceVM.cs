/*
 * Forms one node of a bindable tree with a name, an id, an image source and child nodes. Each
 * property setter raises PropertyChanged under its own name. Replacing Children notifies, but
 * adding to or removing from the existing list does not, because List<T> raises no change events.
 */
using System.Collections.Generic;

namespace ProLink.Controls
{
    public class MeasurementConfidenceVM : BaseModel
    {
        private List<MeasurementConfidenceVM> children;
        private string name;
        private string id;
        private string imageSource;

        public List<MeasurementConfidenceVM> Children
        {
            get
            {
                return this.children;
            }
            set
            {
                this.children = value;
                this.OnPropertyChanged("Children");
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public string ImageSource
        {
            get
            {
                return this.imageSource;
            }
            set
            {
                this.imageSource = value;
                this.OnPropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// Children starts as an empty list, so a new node can be bound and enumerated before any
        /// children are assigned.
        /// </summary>
        public MeasurementConfidenceVM()
        {
            this.children = new List<MeasurementConfidenceVM>();
        }
    }
}
