/*
 * Opens windows for view models. CreateView maps a view model's runtime type to a view type
 * registered as an application resource and creates that Window. It sets the view model as the
 * DataContext and makes the open window showing the owner view model its owner. Show opens the
 * window modelessly and ShowDialog opens it modally; each Create call returns a new dialog
 * wrapper.
 */
using System;
using System.Windows;
using Xt.Services.CommonDialogs;

namespace Xt.Services.Internal
{
    /// <summary>
    /// Manages displaying and location of windows in response to requests from classes in an application.
    /// </summary>
    internal class DialogService : IDialogService
    {
        void IDialogService.Show(object ownerViewModel, object viewModel)
        {
            CreateView(ownerViewModel, viewModel).Show();
        }

        bool? IDialogService.ShowDialog(object ownerViewModel, object viewModel)
        {
            return CreateView(ownerViewModel, viewModel).ShowDialog();
        }

        IOpenFileDialog IDialogService.CreateOpenFileDialog()
        {
            return new XtOpenFileDialog();
        }

        ISaveFileDialog IDialogService.CreateSaveFileDialog()
        {
            return new XtSaveFileDialog();
        }

        IPrintDialog IDialogService.CreatePrintDialog()
        {
            return new XtPrintDialog();
        }

        private Window CreateView(object ownerViewModel, object viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            // Find the type registered in the application resource dictionary.
            var viewType = Application.Current.FindResource(viewModel.GetType()) as Type;
            // FindResource throws when no resource has this key, so this check covers a resource
            // that exists but is not a Type.
            if (viewType == null)
            {
                throw new Exception("No View for ViewModel found.");
            }

            // Create the view.
            var view = Activator.CreateInstance(viewType) as Window;
            // CreateInstance needs a public parameterless constructor, and a type that is not a
            // Window gives null here.
            if (view == null)
            {
                throw new Exception("View is not a valid Window type.");
            }

            // Find the owner view and set the view properties.
            var ownerView = FindView(ownerViewModel);
            // Owner stays null when no owner view model is given or no open window shows it.
            view.Owner = ownerView;
            view.DataContext = viewModel;

            return view;
        }

        private Window FindView(object viewModel)
        {
            if (viewModel == null)
            {
                return null;
            }

            foreach (Window window in Application.Current.Windows)
            {
                // This is a reference comparison, so only the exact owner view model instance is
                // matched.
                if (window.DataContext == viewModel)
                {
                    return window;
                }
            }

            return null;
        }
    }
}
