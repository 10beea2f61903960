/*
 * Wraps OnGenralMethod, which derived classes override, in a new Command on each read of
 * GeneralCommand. Destroy is required by IDestructible and does nothing.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Forms;
namespace Prolink.Shell.Connection.VM
{
   public class BaseViewModel: BindableBase ,IDestructible
    {

        public ICommand GeneralCommand
        {
            get
            {
                return new Command(OnGenralMethod);
            }
        }

        public BaseViewModel()
        {

        }
        public void Destroy()
        {
        }
        protected virtual void OnGenralMethod(object obj)
        {

        }

    }
}
