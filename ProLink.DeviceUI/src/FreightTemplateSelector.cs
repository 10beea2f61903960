/*
 * Picks the High template for HistoryStatusTable items whose IsRecommended is true and the Average
 * template for all others, so recommended entries can be shown differently.
 */
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
    public class FreightTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Average { get; set; }
        public DataTemplate High { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            bool input = (item as HistoryStatusTable).IsRecommended;
            if (input)
            {
                return High;
            }
            return Average;
        }


    }
}
