/*
 * Delegate that takes an UploadDownloadItemInfo and returns one, so a handler can give back an
 * altered or a different item.
 */
using ProLink.Controls.ViewModels;

namespace ProLink.Controls.ViewModels
{
    public delegate UploadDownloadItemInfo UploadDownloadInfoDelegate(UploadDownloadItemInfo enteredString);
}
