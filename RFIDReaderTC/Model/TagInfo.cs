/*
 * Observable record of a tag string and its read count; generated properties notify bound views.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace RFIDReaderTC.Model
{
    public partial class TagInfo : ObservableObject
    {
        [ObservableProperty]
        private string tag;

        [ObservableProperty]
        private int count;
    }
}
