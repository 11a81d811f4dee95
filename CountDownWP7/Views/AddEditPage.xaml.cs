/*
 * Code-behind for the add/edit page. The hardware Back key runs the app view model's
 * CancelCommand. On the first navigation, the pivot title gets a NEW prefix if the query string
 * has an "add" key, otherwise EDIT.
 */
using System;
using System.Linq;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows;

namespace CountDownWP7.Views
{
  public partial class AddEditPage : PhoneApplicationPage
  {
    // We use this flag to only change the title of the page once...
    bool _titleChanged = false;

    #region AddEditPage - Constructor

    public AddEditPage()
    {
      InitializeComponent();

      BackKeyPress += new EventHandler<CancelEventArgs>(AddEditPage_BackKeyPress);
    }

    /// <summary>
    /// e.Cancel is left unset, so the default Back navigation still follows the cancel command.
    /// </summary>
    void AddEditPage_BackKeyPress(object sender, CancelEventArgs e)
    {
      (Application.Current as App).ViewModel.CancelCommand.Execute(null);
    }

    #endregion AddEditPage - Constructor

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);

      if (!_titleChanged)
      {
        // The flag is set before the hyphen check, so later navigations to this instance never
        // prefix again, even when that check skipped the change.
        _titleChanged = true;

        var title = pivot1.Title.ToString();

        if (!title.Contains("-"))
        {
          if (this.NavigationContext.QueryString.ContainsKey("add"))
          {
            title = "NEW " + title;
          }
          else
          {
            title = "EDIT " + title;
          }

          pivot1.Title = title;
        }
      }
    }
  }
}
