/*
 * A list of widgets that shuts its members down when disposed.
 */
namespace ProLink.UI
{
    using System;
    using System.Collections.Generic;

    public class UIWidgetCollection : List<IWidget>, IDisposable
    {
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Each non-null widget is deactivated, closed and disposed in that order; null
                // entries are skipped.
                foreach (var widget in this)
                {
                    if (widget != null)
                    {
                        widget.DeactivateWidget();
                        widget.Close();
                        widget.Dispose();
                    }
                }

                // Empties the list so disposed widgets are not reused.
                Clear();
            }
        }
    }
}
