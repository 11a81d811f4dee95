/*
 * Makes application bar buttons and menu items run commands. Each item hooks its own Click in its
 * constructor. On a click it runs its Command with its CommandParameter, but only when a Command
 * is set and CanExecute allows it.
 */
using System.Windows.Input;
using Microsoft.Phone.Shell;

namespace ReflectionIT.Phone.Controls
{
    /// <summary>
    /// The page's ApplicationBar, whose buttons and menu items run a command when clicked.
    /// </summary>
    public class BindableApplicationBar : ApplicationBar
    {
    }

    public class BindableApplicationBarIconButton : ApplicationBarIconButton
    {
        public BindableApplicationBarIconButton()
        {
            Click += (sender, e) =>
            {
                // CanExecute and Execute get the same parameter, and a null Command makes the
                // click do nothing.
                if (Command != null && Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);
            };
        }

        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    public class BindableApplicationBarMenuItem : ApplicationBarMenuItem
    {
        public BindableApplicationBarMenuItem()
        {
            Click += (sender, e) =>
            {
                if (Command != null && Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);
            };
        }

        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }
}
