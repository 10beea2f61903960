/*
 * Holds the regional support phone directories that the assistance panel binds to. Nations is one
 * name and phone pair, and each setter raises a change notification. NationsViewModel builds three
 * lists, one per region, once in its constructor. Names come from resource provider keys, so they
 * follow the UI language. Phones are fixed strings. List<T> raises no collection-change events, so
 * entries must be in place before a view reads them. The constructor finishes filling them before
 * the panel assigns the model as DataContext.
 */
using System.Collections.Generic;
using System.Text;
using ProLink.Core;
namespace ProLink.Controls
{
    #region NationsContain
    /// <summary>
    /// 简介：显示联系方式的模型<br />
    /// </summary>
    public class Nations : BaseModel
    {
        /// <summary>
        /// Backing field. It stays null until NationName is set.
        /// </summary>
        string _NationName;

        public string NationName
        {
            get { return _NationName; }
            set
            {
                _NationName = value;
                // The string passed must match the property name exactly, or bound views will not
                // refresh.
                OnPropertyChanged("NationName");
            }
        }

        string _Phone;

        public string Phone
        {
            get { return _Phone; }
            set
            {
                // Stored as text, so number formatting is kept exactly as written.
                _Phone = value;
                OnPropertyChanged("Phone");
            }
        }

    }
    #endregion

    #region Collection
    /// <summary>
    /// 简介：显示联系方式的models的集合，分别是南北美洲，亚太地区以及欧洲<br />
    /// </summary>
    public class NationsViewModel : BaseModel
    {
        /// <summary>
        /// All three backing lists are null until the constructor assigns them.
        /// </summary>
        List<Nations> _NorthSouthListItems;
        List<Nations> _EuropeMiddleEastList;
        List<Nations> _AsiaPacificList;

        /// <summary>
        /// 添加南北美洲地区的联系方式
        /// </summary>
        public List<Nations> NorthSouthListItems
        {
            get
            {
                return _NorthSouthListItems;
            }
            set
            {
                _NorthSouthListItems = value;
                // Notification fires only when the whole list is replaced. Adding items to the
                // existing list notifies no one.
                OnPropertyChanged("NorthSouthListItems");
            }
        }
        /// <summary>
        /// 添加欧洲地区的联系方式
        /// </summary>
        public List<Nations> EuropeMiddleEastList
        {
            get
            {
                return _EuropeMiddleEastList;
            }
            set
            {
                _EuropeMiddleEastList = value;
                // Same rule as the other list properties: only a new list reference notifies.
                OnPropertyChanged("EuropeMiddleEastList");
            }
        }
        /// <summary>
        /// 添加亚太地区地区的联系方式
        /// </summary>
        public List<Nations> AsiaPacificList
        {
            get
            {
                return _AsiaPacificList;
            }
            set
            {
                _AsiaPacificList = value;
                // Any replacement list must be fully built before assignment, because later Adds
                // go unseen by bound views.
                OnPropertyChanged("AsiaPacificList");
            }
        }

        /// <summary>
        /// 将南北美洲、欧洲、亚太的各国家联系方式分别添加到list_table中
        /// </summary>
        public NationsViewModel(IResourceProvider resourceProvider)
        {

            // Assigning through the property raises PropertyChanged before any view is attached.
            // The items added next are still visible when the binding first reads the list.
            NorthSouthListItems = new List<Nations>();
                
            
            // Each name is looked up by a resource key, while the phone is a literal that is never
            // localized. An entry for a new country needs a matching key in the resources.
            NorthSouthListItems.Add(new Nations() { NationName = resourceProvider.GetString("UnitedStates"), Phone = "555-0101" });
            NorthSouthListItems.Add(new Nations() { NationName = resourceProvider.GetString("Canada"), Phone = "555-0102" });
            NorthSouthListItems.Add(new Nations() { NationName = resourceProvider.GetString("Mexico"), Phone = "555-0103" });
            NorthSouthListItems.Add(new Nations() { NationName = resourceProvider.GetString("Argentina"), Phone = "555-0104" });
            NorthSouthListItems.Add(new Nations() { NationName = resourceProvider.GetString("Brazil"), Phone = "555-0105" });

            EuropeMiddleEastList = new List<Nations>();
            // This region holds 14 entries, in the order they are displayed.
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("UKingdom"), Phone = "555-0106" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("TheNetherlands"), Phone = "555-0107" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("France"), Phone = "555-0108" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("Germany"), Phone = "555-0109" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("Italy"), Phone = "555-0110" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("CentralEastern"), Phone = "555-0103" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("RussiaCIS"), Phone = "555-0111" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("Egypt"), Phone = "555-0112" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("Oman"), Phone = "555-0113" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("Qatar"), Phone = "555-0114" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("Kuwait"), Phone = "555-0115" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("SouthAfrica"), Phone = "555-0116" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("SaudiArabia"), Phone = "555-0117" });
            EuropeMiddleEastList.Add(new Nations() { NationName = resourceProvider.GetString("UAE"), Phone = "555-0118" });

            AsiaPacificList = new List<Nations>();
            // This region holds 10 entries, listed in display order.
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("Australia"), Phone = "555-0119" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("NewZealand"), Phone = "555-0120" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("India"), Phone = "555-0121" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("Pakistan"), Phone = "555-0122" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("China"), Phone = "555-0123" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("Japan"), Phone = "555-0124" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("SouthKorea"), Phone = "555-0125" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("Singapore"), Phone = "555-0126" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("Thailand"), Phone = "555-0127" });
            AsiaPacificList.Add(new Nations() { NationName = resourceProvider.GetString("Malaysia"), Phone = "555-0128" });            
        }
    #endregion Collection
    }
}
