/*
 * Scans every configured solution directory for files and folders whose names look like a GUID or
 * a hex hash, and lists those that no business entity's file-server property refers to, each with
 * a checkbox. When parameters are set, it loads the solution and controller names, builds FileList
 * with GetAllFiles, then filters it into OrphanFileList with GetOrphanFiles, which calls
 * CheckOrphanFile once per item. CleanUpFiles asks for confirmation, deletes the checked items,
 * then rescans and refilters so the list matches the disk. OrphanFileList holds the same object
 * instances as FileList, which the set difference used during deletion relies on.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Application;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers.BusinessEntityControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Core.SilverCoreProviderManager;
using Silver.Models.FilterModels;
using Silver.Models;
using Silver.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using System.IO;
using System.Text.RegularExpressions;
using Silver.Blazor.Components.CRUD.FileExplorer;
using Silver.Models.EditModel.Solution;

namespace Silver.Blazor.Components.Pages;
public class FileCleanupReport : SilverSolutionComponentBase
{
    /// <summary>
    /// While true, the SilverLoading overlay is shown during deletion.
    /// </summary>
    private bool deletingFiles = false;
    /// <summary>
    /// FileList holds every GUID- or hash-named item found. OrphanFileList is the subset of those
    /// same objects that no entity references.
    /// </summary>
    private List<FileInfoModel> FileList;
    private List<FileInfoModel> OrphanFileList;
    private List<string> controllerNames;
    [Inject] public IControllerService ControllerService { get; set; }
    private SilverSolution Solution;
    /// <summary>
    /// Selected is bound two-way to the row checkbox and read by CleanUpFiles. AppPath is FullPath
    /// with the directory's disk path replaced by its configured name, and is used only for
    /// display.
    /// </summary>
    private class FileInfoModel
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public string DirectoryName { get; set; }
        public string AppPath { get; set; }
        public bool IsDirectory { get; set; }
        public bool Selected { get; set; }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // OrphanFileList stays null until GetOrphanFiles first creates it, so no table is drawn
        // before the first scan.
        if (OrphanFileList != null)
        {
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "Table table-sm");
            builder.OpenElement(2, "thead");
            builder.OpenElement(3, "tr");
            builder.OpenElement(4, "th");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "btn btn-warning");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CleanUpFiles));
            builder.AddContent(8, "Clean Up");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n        ");
            builder.OpenElement(10, "tbody");
            foreach (var orphanFile in OrphanFileList)
            {
                builder.OpenElement(11, "tr");
                builder.OpenElement(12, "td");
                builder.AddContent(13, orphanFile.Name);
                builder.CloseElement();
                builder.AddMarkupContent(14, "\n                    ");
                builder.OpenElement(15, "td");
                builder.AddContent(16, orphanFile.AppPath);
                builder.CloseElement();
                builder.AddMarkupContent(17, "\n                    ");
                builder.OpenElement(18, "td");
                if (!orphanFile.IsDirectory)
                {
                    builder.AddMarkupContent(19, "<i class=\"far fa-file\"></i>");
                }
                else
                {
                    builder.AddMarkupContent(20, "<i class=\"fas fa-folder\" style=\"color: rgb(255, 212, 59);\"></i>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(21, "\n                    ");
                builder.OpenElement(22, "td");
                builder.OpenComponent<SfCheckBox<bool>>(23);
                builder.AddComponentParameter(24, "Checked", orphanFile.Selected);
                // The checkbox writes straight into the model's Selected flag, so the selection
                // lives on these objects until the next rescan replaces them.
                builder.AddComponentParameter(25, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(value => orphanFile.Selected = value)));
                builder.AddComponentParameter(26, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => orphanFile.Selected));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        // The overlay is always part of the tree. Its Loading flag decides whether it is visible.
        builder.OpenComponent<SilverLoading>(27);
        builder.AddComponentParameter(28, "Loading", deletingFiles);
        builder.AddComponentParameter(29, "Message", "Cleaning up file directories");
        builder.CloseComponent();
    }

    /// <summary>
    /// GetOrphanFiles is started here without being awaited. It triggers its own render through
    /// StateHasChanged when all checks are done.
    /// </summary>
    protected override void OnParametersSet()
    {
        this.Solution = this.solutionService.GetCurrentSolution(null);
        controllerNames = ControllerService.GetControllersName().ToList();
        GetAllFiles();
        GetOrphanFiles();
    }

    private async Task CleanUpFiles()
    {
        // The number in the message counts only the checked rows. For example, 3 of 10 rows ticked
        // asks about 3.
        var confirmationModal = await this.sfDialogProvider.ConfirmAsync($"Are you sure you want to clean up {OrphanFileList.Where(x => x.Selected).Count()}?");
        if (confirmationModal == true)
        {
            deletingFiles = true;
            // This render shows the overlay before the deletion loop begins.
            await this.InvokeAsync(StateHasChanged);
            try
            {
                try
                {           
                    // Each item has its own try, so a failure is logged and the loop moves on to
                    // the remaining selected items.
                    foreach (var file in OrphanFileList.Where(x => x.Selected))
                    {    
                        try
                        {
                            // Files are deleted directly. A path that is neither a file nor a
                            // folder, such as one already removed with a parent folder earlier in
                            // this loop, is skipped silently.
                            if (File.Exists(file.FullPath))
                            {
                                File.Delete(file.FullPath);
                            }
                            else if( Directory.Exists(file.FullPath) && !FileList.Except(OrphanFileList).Any(x => x.FullPath.StartsWith(file.FullPath + Path.DirectorySeparatorChar)))
                            {
                                // A folder holding a kept item is skipped; otherwise this deletes
                                // recursively, so a GUID- or hash-named folder goes with
                                // everything under it.
                                Directory.Delete(file.FullPath, true);
                            }
                        }
                       catch(Exception ex)
                        {
                            Console.WriteLine($"Failed to delete {file.FullPath}: {ex.Message}");
                        }              
                    }
                }
                catch(Exception e)
                {
                    throw;
                }
            }
            finally
            {
                // Running in finally hides the overlay and rescans the disk, whether or not
                // deletion succeeded, so the list never shows items already removed.
                deletingFiles = false;          
                GetAllFiles();
                await GetOrphanFiles();
                await this.InvokeAsync(StateHasChanged);
            }
        }
    }

    private void GetAllFiles()
    {
        // Each configured directory is scanned on its own, and its results are tagged with that
        // directory's name.
        var SolutionDirectories = Solution.Configuration.DirectoryManagement.Directories;
        FileList = new List<FileInfoModel>();

        foreach(var directory in SolutionDirectories)
        {
            {
            
                var items = GetAllItems(directory.Path);
                if (items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        item.DirectoryName = directory.DirectoryName;
                        if(item.FullPath != null)
                        { 
                            // For example, with Path "/data/up" and DirectoryName "Uploads", the
                            // full path "/data/up/a/x.pdf" becomes "Uploads/a/x.pdf".
                            item.AppPath = item.FullPath.Replace(directory.Path, directory.DirectoryName); 
                        }
                    }

                 }

                FileList.AddRange(items);
            }
        }
    }

    private async Task GetOrphanFiles()
    {
        OrphanFileList = new List<FileInfoModel> ();
        foreach(var file in FileList)
        {
            // Items are looked up by Name. For files this includes the extension, while for
            // folders it is the folder name.
            var orphan = await CheckOrphanFile(file.Name);
            if (orphan == true)
            {
                OrphanFileList.Add(file);
            }
            
        }
        // The page re-renders once here, after every item has been checked.
        await this.InvokeAsync(StateHasChanged);
    }

    private List<FileInfoModel> GetAllItems(string path)
    {
        var items = new List<FileInfoModel>();

        try
        {
            // Get directories
            foreach (var directory in Directory.GetDirectories(path))
            {

                // A folder is listed only if its own name matches, but the scan recurses into
                // every subfolder either way. A matching folder is added before its contents, and
                // any matching items inside it are listed too.
                if (IsGuid(Path.GetFileName(directory)) || IsHash(Path.GetFileName(directory)))
                {
                    items.Add(new FileInfoModel { Name = Path.GetFileName(directory), FullPath = directory, IsDirectory = true });
                }

                // Recursively get items in subdirectories
                items.AddRange(GetAllItems(directory));
            }

        }
        catch (Exception ex)
        {
            throw;
        }


        // Files are matched on the name without its extension, so
        // "0f8fad5b-d9cb-469f-a165-70867728950e.png" counts as GUID-named.
        foreach (var file in Directory.GetFiles(path))
        {
            if (IsGuid(Path.GetFileNameWithoutExtension(file)) || IsHash(Path.GetFileNameWithoutExtension(file)))
            {
                items.Add(new FileInfoModel { Name = Path.GetFileName(file), FullPath = file });
            }
        }

        return items;
    }

    private bool IsGuid(string name)
    {
        // Guid.TryParse accepts several formats, including 32 hex digits with no hyphens, so a
        // 32-character hex name is already caught here before IsHash runs.
        return Guid.TryParse(name, out _);
    }

private bool IsHash(string name)
    {
        // The \A and \z anchors require the whole name to be hex digits. An empty name fails
        // because the pattern needs at least one character.
        if (!Regex.IsMatch(name, @"\A[a-fA-F0-9]+\z"))
            return false;

        // Check length to determine hash type
        return name.Length == 32 || // MD5
               name.Length == 40 || // SHA-1
               name.Length == 64 || // SHA-256
               name.Length == 128;  // SHA-512
    }


    /// <summary>
    /// Returns true only if no controller has an entity whose FileServer property's storage column
    /// equals fileCode. Controllers with no such properties, or whose properties have no
    /// DataStorage, add no check. Any failed call returns false, so the item is kept.
    /// </summary>
    public async Task<bool> CheckOrphanFile(string fileCode)
    {
        foreach (var controller in controllerNames)
        {
            // The new entity is built only to read its property mappings. No record is loaded or
            // saved.
            var newEntity = await this.AuthorizationOperations.RunAsync(() => this.ControllerService.GetNewSbe(controller));
            if (!newEntity.Succeeded)
            {
                return false;
            }

            var sbe = newEntity.Value;

            // Only properties mapped to the "FileServer" storage type can refer to files on disk.
            var properties = sbe.Data.Properties.Where(x => x.Mapping.DataStorageType == "FileServer").ToList();

            if (properties.Count() > 0)
            {
                foreach (var property in properties)
                {

                    var searchFieldModels = new List<SearchFieldModel>();

                    if (!string.IsNullOrEmpty(property.Mapping.DataStorage))
                    {
                        // DataStorage names the field to search, and "EQ" asks for entities whose
                        // value in that field equals the file code exactly.
                        searchFieldModels.Add(new SearchFieldModel { PropertyName = property.Mapping.DataStorage, Value = fileCode, Operator = "EQ" });


                        var search = await this.AuthorizationOperations.RunAsync(() => this.ControllerService.GetSbelAsync(controller, searchFieldModels, null, null, 0, 1, null));
                        if (!search.Succeeded)
                        {
                            // A failed search is treated as a reference, so the file is not listed
                            // as orphaned.
                            return false;
                         }
                        var result = search.Value;

                        // A result that carries errors is treated like a match, so the file
                        // is kept.
                        if (result != null && (result.Errors.Count > 0 || result.Count > 0))
                        {
                            // mark name as Found
                            return false;
                        }
                    }
                }
            }
        }




        return true;

    }

    [Inject]
    private InteractiveAuthorizationOperations AuthorizationOperations { get; set; }
    [Inject]
    private SfDialogService sfDialogProvider { get; set; }
    [Inject]
    private Services.ISolutionService solutionService { get; set; }
}
