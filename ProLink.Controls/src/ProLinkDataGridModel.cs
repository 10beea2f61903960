/*
 * Holds one grid row as a row label plus fifteen string cells, Column1Values through
 * Column15Values. Each cell keeps a private backing field behind a property. Its setter stores the
 * value and then calls OnPropertyChanged with that property's own name, so code listening for
 * changes can learn which cell changed. RowName is a plain auto-property and makes no such call.
 * No setter checks for null or compares the new value with the old one.
 */
namespace ProLink.Controls
{
    /// <summary>
    /// OnPropertyChanged is not declared in this class, so every column setter reaches it through
    /// BaseModel.
    /// </summary>
    public class ProLinkDataGridModel : BaseModel
    {
        /// <summary>
        /// Assigning RowName makes no OnPropertyChanged call here, unlike every column property, so
        /// a label changed after the row is shown goes unannounced by this class.
        /// </summary>
        public string RowName { get; set; }

        /// <summary>
        /// Backing field for Column1Values; like the other fourteen column fields it holds null
        /// until first assigned.
        /// </summary>
        private string _Column1Values;
        public string Column1Values
        {
            get { return _Column1Values; }
            set
            {
                // The field is written before the notification, so a handler that reads
                // Column1Values back sees the new value rather than the old one.
                _Column1Values = value;
                // Called on every assignment, even when the value is unchanged or null; the string
                // must match the property name exactly, or listeners receive a name no property
                // has.
                OnPropertyChanged("Column1Values");
            }
        }

        private string _Column2Values;
        public string Column2Values
        {
            get { return _Column2Values; }
            set
            {
                _Column2Values = value;
                OnPropertyChanged("Column2Values");
            }
        }

        private string _Column3Values;
        public string Column3Values
        {
            get { return _Column3Values; }
            set
            {
                _Column3Values = value;
                OnPropertyChanged("Column3Values");
            }
        }
        private string _Column4Values;
        public string Column4Values
        {
            get { return _Column4Values; }
            set
            {
                _Column4Values = value;
                OnPropertyChanged("Column4Values");
            }
        }

        private string _Column5Values;
        public string Column5Values
        {
            get { return _Column5Values; }
            set
            {
                _Column5Values = value;
                OnPropertyChanged("Column5Values");
            }
        }

        private string _Column6Values;
        public string Column6Values
        {
            get { return _Column6Values; }
            set
            {
                _Column6Values = value;
                OnPropertyChanged("Column6Values");
            }
        }
        private string _Column7Values;
        public string Column7Values
        {
            get { return _Column7Values; }
            set
            {
                _Column7Values = value;
                OnPropertyChanged("Column7Values");
            }
        }

        private string _Column8Values;
        public string Column8Values
        {
            get { return _Column8Values; }
            set
            {
                _Column8Values = value;
                OnPropertyChanged("Column8Values");
            }
        }

        private string _Column9Values;
        public string Column9Values
        {
            get { return _Column9Values; }
            set
            {
                _Column9Values = value;
                OnPropertyChanged("Column9Values");
            }
        }
        /// <summary>
        /// Column10 through Column15 repeat the same field, getter and notifying setter; adding a
        /// column means adding all three plus a matching name string.
        /// </summary>
        private string _Column10Values;
        public string Column10Values
        {
            get { return _Column10Values; }
            set
            {
                _Column10Values = value;
                OnPropertyChanged("Column10Values");
            }
        }

        private string _Column11Values;
        public string Column11Values
        {
            get { return _Column11Values; }
            set
            {
                _Column11Values = value;
                OnPropertyChanged("Column11Values");
            }
        }

        private string _Column12Values;
        public string Column12Values
        {
            get { return _Column12Values; }
            set
            {
                _Column12Values = value;
                OnPropertyChanged("Column12Values");
            }
        }

        private string _Column13Values;
        public string Column13Values
        {
            get { return _Column13Values; }
            set
            {
                _Column13Values = value;
                OnPropertyChanged("Column13Values");
            }
        }
        private string _Column14Values;
        public string Column14Values
        {
            get { return _Column14Values; }
            set
            {
                _Column14Values = value;
                OnPropertyChanged("Column14Values");
            }
        }

        private string _Column15Values;
        public string Column15Values
        {
            get { return _Column15Values; }
            set
            {
                _Column15Values = value;
                // Last of the fifteen cells; as in each setter, this literal is the only link
                // between the notification and the property it names.
                OnPropertyChanged("Column15Values");
            }
        }
    }
}
