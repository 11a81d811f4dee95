/*
 * Routes the hardware Back key through the view model's CancelCommand instead of plain back
 * navigation; the delete button only navigates back.
 */
using System;
using System.ComponentModel;
using Microsoft.Phone.Controls;

namespace CountDownWP7.Views
{
    public partial class EditPage : PhoneApplicationPage
    {
        public EditPage()
        {
            InitializeComponent();
            BackKeyPress += EditPage_BackKeyPress;
        }

        void EditPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Cancelling the event stops the default navigation, leaving it to CancelCommand.
            e.Cancel = true;
            var viewModel = DataContext as CountDownWP7.ViewModels.MainViewModel;
            
            viewModel.CancelCommand.Execute(null);
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
       
            NavigationService.GoBack();
        }

    }
}
