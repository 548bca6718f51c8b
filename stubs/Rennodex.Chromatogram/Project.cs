// Stand-in for the maker's chromatogram library, which cannot be had here: a project is a folder
// whose .chromatograms and .methods subfolders hold the analyses and the methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Rennodex.Chromatogram.Project
{
    public class Project
    {
        public List<string> Chromatograms { get; set; }

        public List<string> Methods { get; set; }
    }

    public static class ProjectManager
    {
        public static Project CreateProject(string path)
        {
            return new Project
            {
                Chromatograms = FileNames(Path.Combine(path, ".chromatograms")),
                Methods = FileNames(Path.Combine(path, ".methods"))
            };
        }

        /// <summary>
        /// Shows a folder picker; returns the chosen project folder or null when cancelled.
        /// </summary>
        public static string ShowSelectProjectDialog(object owner, object initial)
        {
            var dialog = new OpenFolderDialog { InitialDirectory = initial as string };
            var window = owner as Window;
            bool? result = window != null ? dialog.ShowDialog(window) : dialog.ShowDialog();
            return result == true ? dialog.FolderName : null;
        }

        // Names only, sorted; a missing subfolder gives an empty list.
        private static List<string> FileNames(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToList();
        }
    }
}
