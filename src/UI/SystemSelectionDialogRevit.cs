/*
 * Builds a small WPF window in code, with two combo boxes for the supply and return systems and OK
 * and Cancel buttons. The caller shows it modally and, when it returns true, reads the two chosen
 * IDs from the properties. OK closes it only when both boxes have a selection. Cancel closes it
 * through IsCancel and leaves both ids null.
 */
using BelviLix.Plugins.McRevClient;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// Lets the user choose the supply and the return system of the primary circuit.
    /// </summary>
    public class SystemSelectionDialogRevit : Window
    {
        private readonly ComboBox supplySystemBox;
        private readonly ComboBox returnSystemBox;

        public SystemSelectionDialogRevit(string title, List<BelviLixProjectSystem> supplySystems, List<BelviLixProjectSystem> returnSystems)
        {
            this.Title = title;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            // DisplayMemberPath shows each system's Name, while SelectedItem stays the whole
            // object, so its ID can be read on OK.
            this.supplySystemBox = new ComboBox { ItemsSource = supplySystems, DisplayMemberPath = "Name", MinWidth = 250, Margin = new Thickness(5) };
            this.returnSystemBox = new ComboBox { ItemsSource = returnSystems, DisplayMemberPath = "Name", MinWidth = 250, Margin = new Thickness(5) };

            // IsDefault makes Enter press OK, and IsCancel below makes Escape press Cancel.
            Button okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(5) };
            okButton.Click += OkButtonClick;
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(5) };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            StackPanel content = new StackPanel { Margin = new Thickness(5) };
            content.Children.Add(new Label { Content = "Supply system" });
            content.Children.Add(this.supplySystemBox);
            content.Children.Add(new Label { Content = "Return system" });
            content.Children.Add(this.returnSystemBox);
            content.Children.Add(buttons);
            this.Content = content;
        }

        /// <summary>
        /// Stays null unless OK was accepted with both systems chosen.
        /// </summary>
        public string PrimCircuitSupplySystemId { get; private set; }

        public string PrimCircuitReturnSystemId { get; private set; }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            BelviLixProjectSystem supplySystem = this.supplySystemBox.SelectedItem as BelviLixProjectSystem;
            BelviLixProjectSystem returnSystem = this.returnSystemBox.SelectedItem as BelviLixProjectSystem;

            // If either box has no selection, nothing happens and the window stays open. Setting
            // DialogResult to true is what closes the modal window.
            if (supplySystem != null && returnSystem != null)
            {
                this.PrimCircuitSupplySystemId = supplySystem.ID;
                this.PrimCircuitReturnSystemId = returnSystem.ID;
                this.DialogResult = true;
            }
        }
    }
}
