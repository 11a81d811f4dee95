using GalaSoft.MvvmLight;

namespace CountDownWP7.ViewModels
{
    /// <summary>
    /// Holds no view models; the public parameterless constructor lets it be created as a XAML
    /// resource.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
        }
    }
}
