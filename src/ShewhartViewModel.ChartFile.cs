/*
 * Restores a saved chart setup from an XML file into the view model's properties and collections,
 * then rebuilds the component list and re-applies the saved component and chromatogram selections.
 * OpenFileXml reads the file from top to bottom, so any list it only marks, such as Criterions,
 * must already be filled. With manual input the components come from the saved names; otherwise
 * SelectionProjectThread is called. CheckingComponentWhenOpen runs last in both cases. The file
 * also deletes old files from the folder Logger writes to, exports a plot model to a PNG file and
 * exposes fixed symbol strings for labels.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using ShewhartControlCards.HelperClasses;
using System.ComponentModel;
using System.Windows.Input;
using System.Globalization;
using System.IO;
using Rennodex.Chromatogram.Model;
using Rennodex.Chromatogram.Project;
using Rennodex.Chromatogram.Manager;
using System.Linq;
using System.Xml;
using Ionic.Zlib;
using System.Windows.Forms;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using System.Windows.Controls;
using System.Windows.Interop;


namespace ShewhartControlCards
{
    public partial class ShewhartViewModel : PropertyChangedBaseClass
    {
        //Open file
        private void OpenFileXml(string fileName)
        {
            // The document is loaded with the XmlResolver cleared, so external entities and DTDs
            // named in the file are not fetched.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(fileName);
            // Reading happens only under a root element named Shewhart. Without one, no setting
            // changes, but the component step after this block still runs on whatever state the
            // view model already holds.
            XmlNode shewhartNode = xmlDocument.SelectSingleNode("/Shewhart");
            if (shewhartNode != null)
            {
                XmlNode projectNode = shewhartNode.SelectSingleNode("Project");
                if (projectNode != null)
                {
                    string projectTxt = projectNode.InnerText;
                    // Convert.ToBoolean accepts "True" or "False" in any letter case. Any other
                    // text throws FormatException, which propagates to the caller of OpenFileXml.
                    if (projectNode.Attributes != null)
                        ManualInput = Convert.ToBoolean(projectNode.Attributes.GetNamedItem("ManualInput").Value);
                    ProjectPath = projectTxt;
                }
                XmlNode periodsNode = shewhartNode.SelectSingleNode("Periods");
                if (periodsNode != null)
                {
                    // Integer and boolean elements without an empty-text guard are converted as
                    // they stand, so they must hold parseable text.
                    CountPeriod = Convert.ToInt32(periodsNode.InnerText);
                }
                XmlNode typeCartNode = shewhartNode.SelectSingleNode("TypeCart");
                if (typeCartNode != null)
                {
                    if (typeCartNode.Attributes != null)
                        TypeCartId = Convert.ToInt32(typeCartNode.Attributes.GetNamedItem("Id").Value);
                    XmlNode subGroupNode = typeCartNode.SelectSingleNode("SubGroup");
                    if (subGroupNode != null)
                    {
                        SubGroupValue = Convert.ToInt32(subGroupNode.InnerText);
                    }
                    XmlNode notLimit = typeCartNode.SelectSingleNode("NotLimit");
                    // NotLimit and Deviation are skipped when their text is empty, so an empty
                    // element leaves the current value unchanged instead of being converted.
                    if (notLimit != null && notLimit.InnerText != "")
                    {
                        NotLimit = Convert.ToBoolean(notLimit.InnerText);
                    }
                    XmlNode watchNum = typeCartNode.SelectSingleNode("Watch");
                    if (watchNum != null)
                    {
                        WatchNumber = Convert.ToInt32(watchNum.InnerText);
                    }
                    XmlNode deviation = typeCartNode.SelectSingleNode("Deviation");
                    if (deviation != null && deviation.InnerText != "")
                    {
                        Deviation = Convert.ToInt32(deviation.InnerText);
                    }
                    XmlNode cartX = typeCartNode.SelectSingleNode("CartX");
                    if (cartX != null)
                    {
                        CartX = Convert.ToBoolean(cartX.InnerText);
                    }
                    XmlNode cartR = typeCartNode.SelectSingleNode("CartR");
                    if (cartR != null)
                    {
                        CartR = Convert.ToBoolean(cartR.InnerText);
                    }
                    XmlNode preAnalysedWatchNumNode = typeCartNode.SelectSingleNode("PreAnalysedWatchNum");
                    if (preAnalysedWatchNumNode != null)
                    {
                        AnalysedWatchNumber = Convert.ToInt32(preAnalysedWatchNumNode.InnerText);
                    }
                    XmlNode considerProcess = typeCartNode.SelectSingleNode("ConsiderProcess");
                    // The IsChecked attribute switches process-tolerance handling on or off. LTL
                    // and UTL are read even when it is false, so the bounds survive a round trip.
                    if (considerProcess != null)
                    {
                        if (considerProcess.Attributes != null)
                            ConsiderProcess = Convert.ToBoolean(considerProcess.Attributes.GetNamedItem("IsChecked").Value);

                        XmlNode ltlNode = considerProcess.SelectSingleNode("LTL");
                        if (ltlNode != null)
                        {
                            // A comma is replaced before invariant parsing, so "2,5" and "2.5"
                            // both give 2.5 whatever the system culture is.
                            Ltl = Convert.ToDouble(ltlNode.InnerText.Replace(",", "."), CultureInfo.InvariantCulture);
                        }
                        XmlNode utlNode = considerProcess.SelectSingleNode("UTL");
                        if (utlNode != null)
                        {
                            Utl = Convert.ToDouble(utlNode.InnerText.Replace(",", "."), CultureInfo.InvariantCulture);
                        }
                    }
                    XmlNode standartVal = typeCartNode.SelectSingleNode("StandartVal");
                    if (standartVal != null)
                    {
                        if (standartVal.Attributes != null)
                            StandartVal = Convert.ToBoolean(standartVal.Attributes["IsChecked"].Value);
                        XmlNode xTypeNode = standartVal.SelectSingleNode("XType");
                        if (xTypeNode != null)
                        {
                            // XType and the ZeroR and ZeroMu values under RType are the stored
                            // reference values; they use the same comma-tolerant parsing.
                            XType = Convert.ToDouble(xTypeNode.InnerText.Replace(",", "."), CultureInfo.InvariantCulture);
                        }
                        XmlNode rTypeNode = standartVal.SelectSingleNode("RType");
                        if (rTypeNode != null)
                        {
                            XmlNode zeroRNode = rTypeNode.SelectSingleNode("ZeroR");
                            if (zeroRNode != null)
                            {
                                ZeroR = Convert.ToDouble(zeroRNode.InnerText.Replace(",", "."), CultureInfo.InvariantCulture);
                            }
                            XmlNode zeroMuNode = rTypeNode.SelectSingleNode("ZeroMu");
                            if (zeroMuNode != null)
                            {
                                ZeroMu = Convert.ToDouble(zeroMuNode.InnerText.Replace(",", "."), CultureInfo.InvariantCulture);
                            }
                        }
                        XmlNode dataCollectionNode = standartVal.SelectSingleNode("DataCollection");
                        if (dataCollectionNode != null)
                        {
                            DataCollection = Convert.ToBoolean(dataCollectionNode.InnerText);
                        }
                    }
                }
                XmlNode selectedComponentNode = shewhartNode.SelectSingleNode("Components");
                if (selectedComponentNode != null)
                {
                    // Saved names are appended in document order to the existing
                    // SelectedComponents collection. The loop does not clear it first.
                    XmlNodeList listSelectedComponent = selectedComponentNode.SelectNodes("Component");
                    if (listSelectedComponent != null)
                        foreach (XmlNode component in listSelectedComponent)
                        {
                            if (component != null)
                                SelectedComponents.Add(component.InnerText);
                        }
                }

                #region Grouping

                XmlNode chromatogramsnode = shewhartNode.SelectSingleNode("Chromatograms");
                if (chromatogramsnode != null)
                {
                    // Each entry is stored as text. CheckingComponentWhenOpen later matches it
                    // against a project chromatogram's AnalyseDate formatted with the invariant
                    // culture, so it must be written in that same form.
                    XmlNodeList checkedchromatogram = chromatogramsnode.SelectNodes("Chromatogram");
                    if (checkedchromatogram != null)
                        foreach (XmlNode chromatogram in checkedchromatogram)
                        {
                            if (chromatogram != null)
                                SavedFilteredIndividualChroms.Add(chromatogram.InnerText);
                        }
                }


                XmlNode groupingNode = shewhartNode.SelectSingleNode("Grouping");
                if (groupingNode != null)
                {
                    XmlNode orderNode = groupingNode.SelectSingleNode("Order");
                    if (orderNode != null)
                    {
                        OrderGrouping = Convert.ToInt32(orderNode.InnerText);
                    }
                    XmlNode dataNode = groupingNode.SelectSingleNode("Data");
                    if (dataNode != null)
                    {
                        DataGrouping = Convert.ToInt32(dataNode.InnerText);
                    }
                    XmlNode usersNode = groupingNode.SelectSingleNode("Users");
                    if (usersNode != null)
                    {
                        // The CheckedUser texts are collected as they stand; nothing here checks
                        // them against a user list.
                        XmlNodeList listCheckedUser = usersNode.SelectNodes("CheckedUser");
                        if (listCheckedUser != null)
                            foreach (XmlNode id in listCheckedUser)
                            {
                                if (id != null)
                                    CheckedUser.Add(id.InnerText);
                            }
                    }
                }

                #endregion

                #region ImportVal

                XmlNode importValNode = shewhartNode.SelectSingleNode("ImportVal");
                if (importValNode != null)
                {
                    // The raw text is kept in ImportVal and is also passed to SetImportValue.
                    ImportVal = importValNode.InnerText;
                    SetImportValue(ImportVal);
                }
                #endregion ImportVal
                #region Criterions

                XmlNode criterionsNode = shewhartNode.SelectSingleNode("Criterions");
                if (criterionsNode != null)
                {
                    // Saved ids only set IsChecked on matching entries already in Criterions; no
                    // criterion is added here, so the list must be filled before loading.
                    XmlNodeList listCheckedCriterion = criterionsNode.SelectNodes("CriterionId");
                    if (listCheckedCriterion != null)
                        foreach (XmlNode checkedCriterion in listCheckedCriterion)
                        {
                            if (checkedCriterion != null)
                                Criterions.Where(criterion => criterion.Criterion.IdCriterion.Equals(checkedCriterion.InnerText)).FirstOrDefault().IsChecked = true;
                        }
                }

                #endregion

                #region Filters

                XmlNode filtersNode = shewhartNode.SelectSingleNode("Filter");
                if (filtersNode != null)
                {
                    XmlNode methodNode = filtersNode.SelectSingleNode("Method");
                    // An empty element has no FirstChild and leaves the filter unchanged. A stored
                    // value above -1 also turns on the matching check flag. For example, "3" sets
                    // MethodFilter to 3 and MethodFilterCheck to true, while "-1" sets
                    // MethodFilter to -1 and leaves the flag as it was.
                    if (methodNode.FirstChild != null)
                    {
                        MethodFilter = Convert.ToInt32(methodNode.InnerText);
                        if (MethodFilter > -1) MethodFilterCheck = true;
                    }
                    XmlNode sampleNode = filtersNode.SelectSingleNode("Sample");
                    if (sampleNode.FirstChild != null)
                    {
                        SampleFilter = Convert.ToInt32(sampleNode.InnerText);
                        if (SampleFilter > -1) SampleFilterCheck = true;
                    }
                    XmlNode userNode = filtersNode.SelectSingleNode("User");
                    if (userNode.FirstChild != null)
                    {
                        UserFilter = Convert.ToInt32(userNode.InnerText);
                        if (UserFilter > -1) UserFilterCheck = true;
                    }
                    XmlNode placeNode = filtersNode.SelectSingleNode("Place");
                    if (placeNode.FirstChild != null)
                    {
                        PlaceFilter = Convert.ToInt32(placeNode.InnerText);
                        if (PlaceFilter > -1)
                            PlaceFilterCheck = true;
                    }
                    // These two booleans record whether filtering covered all chromatograms or a
                    // hand-picked set. IsIndividualSelectChromatogram decides later whether the
                    // saved chromatograms are collected.
                    XmlNode filteredAllChromatogramNode = filtersNode.SelectSingleNode("AllChromsFiltration");
                    if (filteredAllChromatogramNode != null)
                    {
                        IsAllSelectChromatogram = Convert.ToBoolean(filteredAllChromatogramNode.InnerText);
                    }
                    XmlNode filteredIndividualChromatogramNode = filtersNode.SelectSingleNode("IndividualChromsFiltration");
                    if (filteredIndividualChromatogramNode != null)
                    {
                        IsIndividualSelectChromatogram = Convert.ToBoolean(filteredIndividualChromatogramNode.InnerText);
                    }

                }

                #endregion
            }

            // With manual input there is no project to take peaks from. Each saved name becomes a
            // checked ViewComponent whose Peak carries only that name, which is enough for the
            // name match in CheckingComponentWhenOpen.
            if (ManualInput)
            {
                #region column with selected components

                foreach (string componentName in SelectedComponents)
                {
                    ViewComponentsCollection.Add(new ViewComponent
                    {
                        CheckedComponent = true,
                        Name = componentName,
                        PeaksView = new Peaks { PeakData = new Peak { Name = componentName } }
                    });
                }

                #endregion
            }
            else
            {
                SelectionProjectThread();
            }
            // This runs after either branch, because it needs ViewComponentsCollection and
            // AllChromatogramsProject to be filled already.
            CheckingComponentWhenOpen();
        }

        /// <summary>
        /// Re-applies the saved selection: components whose peak name equals a saved name are
        /// checked, and project chromatograms whose analysis date matches a saved entry are added
        /// to FilteredCheckableChromatograms, from which a picked card's peaks are collected.
        /// </summary>
        private void CheckingComponentWhenOpen()
        {
            // Every saved name is compared with every component. A component is added to
            // CheckedViewComponent once for each saved name equal to its peak name, so a name
            // saved twice adds it twice.
            foreach (string chromatogram in SelectedComponents)
            {
                foreach (ViewComponent viewComp in ViewComponentsCollection)
                {
                    if (chromatogram == viewComp.PeaksView.PeakData.Name)
                    {
                        viewComp.CheckedComponent = true;
                        CheckedViewComponent.Add(viewComp);
                    }
                }
            }
            // Project chromatograms are scanned in project order against all saved entries. A
            // match adds the underlying chromatogram data, so FilteredCheckableChromatograms keeps
            // the project's order, not the file's.
            foreach (CheckableChromatogram chromatogram in AllChromatogramsProject.Select(chromatogram => new CheckableChromatogram { ChromatogramData = chromatogram, IsChecked = false }).ToList())
            {
                foreach (string filteredChromatogram in SavedFilteredIndividualChroms)
                {
                    // The comparison is an exact string match on the invariant-culture text of
                    // AnalyseDate. A date saved in another culture's format finds no chromatogram.
                    if (chromatogram.ChromatogramData.AnalyseDate.ToString(CultureInfo.InvariantCulture).Equals(filteredChromatogram))
                    {
                        FilteredCheckableChromatograms.Add(chromatogram.ChromatogramData);
                    }
                }
            }
            // A card of picked chromatograms is built from those alone, as on OK in CheckingChromatograms.
            if (IsIndividualSelectChromatogram && FilteredCheckableChromatograms.Count > 0)
                CollectAllChromatograms(FilteredCheckableChromatograms);
        }

        #region ClearLog

        /// <summary>
        /// Команда очистить весь лог
        /// </summary>
        public ICommand ClearLogCommand { get; set; }
        
        /// <summary>
        /// Очистить логи файла.
        /// Уд. все что старе 3 дней
        /// </summary>
        public void ClearLog()
        {
            try
            {
                // This is the same folder Logger.Write creates and appends to.
                string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Rennodex\Logs\Shewhart\";
                if (Directory.Exists(dirPath))
                {
                    string[] allFiles = Directory.GetFiles(dirPath);
                    foreach (string fPath in allFiles)
                    {
                        FileInfo fInfo = new FileInfo(fPath);
                        // Only calendar dates are compared, so the time of day does not count. A
                        // file last written 3 days ago gives 3, which is not above 3, and is kept;
                        // one written 4 days ago gives 4 and is deleted.
                        if ((DateTime.Now.Date - fInfo.LastWriteTime.Date).TotalDays > 3)
                        {
                            fInfo.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
            }
        }
        #endregion ClearLog

        /// <summary>
        /// File.Create creates or overwrites nameFile, and the using block closes the stream before
        /// the name is returned. The result is the text after the last backslash. For example,
        /// "C:\Temp\card.png" gives "card.png". A name with no backslash gives index -1 + 1 = 0, so
        /// the whole string is returned.
        /// </summary>
        private string CreateImagePlot(PlotModel plotModel, string nameFile)
        {
            using (var stream = File.Create(nameFile))
            {
                var pngExporter = new PngExporter();
                pngExporter.Export(plotModel, stream);
            }

            return nameFile.Substring(nameFile.LastIndexOf(@"\", StringComparison.Ordinal) + 1);
        }

        /// <summary>
        /// These read-only properties give the fixed symbols used as chart and table labels. None
        /// of them raises a change notification, since the values never change.
        /// </summary>
        public string Rm
        {
            get { return "Rm"; }
        }

        public string Xavg
        {
            // The bar over X is a combining overline character, so it stays on the letter as long
            // as the font supports it.
            get { return "X̅"; }
        }

        public string Mu0
        {
            get { return "μ0"; }
        }

        public string Sigma0
        {
            get { return "σ0"; }
        }

        public string Rm0
        {
            get { return "Rm0"; }
        }




    }


}
