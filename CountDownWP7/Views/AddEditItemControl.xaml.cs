/*
 * Code-behind for a user control whose title text box pushes its Text into the bound source on
 * each KeyDown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace CountDownWP7.Views
{
  public partial class AddEditItemControl : UserControl
  {
    public AddEditItemControl()
    {
      InitializeComponent();
    }

    private void tbTitle_KeyDown(object sender, KeyEventArgs e)
    {
      var exp = tbTitle.GetBindingExpression(TextBox.TextProperty);
      // The expression is null when Text has no binding, and then nothing is pushed.
      if (exp != null)
        exp.UpdateSource();
    }
  }
}
