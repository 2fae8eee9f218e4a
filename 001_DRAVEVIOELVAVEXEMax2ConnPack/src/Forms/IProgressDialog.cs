/*
 * Declares a progress dialog: its parent form, title, status text, start location, a shared
 * ProgressContext, a progress reporter chosen by type, a modal show returning bool, and an
 * Exception property.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace DRAVEVIO.ELVAVEX.EMax2ConnPack.Forms
{
    public interface IProgressDialog
    {
        Form ParentForm { get; set; }

        Exception Exception { get; }

        string Status { get; set; }
        bool ShowDialog();
        string Title { get; set; }
        IProgress<int> GetProgress<TProgressReporter>();
        ProgressContext Context { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
    }
}
