/*
 * Code-behind for a generic form input whose event handlers write the user's entry into an
 * InputActionParameter's InputValue, in a shape that depends on the control: a string, int,
 * double, string array, List<string> or a dictionary of file names to bytes. Option lists for
 * dropdowns and combo boxes are built either from a configured key/text dictionary or from a
 * variable of the bound InputAction, looked up by ID. Optional numeric and date bounds in the
 * settings are turned into concrete limits. InputValue is the state that all of this shares.
 * Several helpers replace it when it does not already hold the expected type, so the first call
 * made on a parameter decides its shape.
 */
using Microsoft.AspNetCore.Components;
using Silver.Configuration.Interfaces;
using Silver.Models.Actions;
using Silver.Models.ViewModels;
using Silver.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.RichTextEditor;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General.InputForm
{
    public partial class InputFormComponent : SilverSolutionComponentBase
    {
        //Screen input parameters
        #region Generic Parameters

        /// <summary>
        /// Validation messages shown below the input
        /// </summary>
        [Parameter]
        public List<SilverComboBoxModel> ValidationMessages { get; set; }


        /// <summary>
        /// The screen that this input is connected to
        /// </summary>
        [Parameter]
        public InputAction InputAction { get; set; }

        /// <summary>
        /// Parameter to be modified either internally or externally
        /// </summary>
        [Parameter]
        public InputActionParameter InputParameter { get; set; }

        #endregion

        [Inject]
        private IValueEvaluatorService valEval { get; set; } = null;

        [Inject]
        private IMathService mathService { get; set; } = null;

        private bool showPass = false;

        protected override void OnParametersSet()
        {

            
            base.OnParametersSet();
        }

        /// <summary>
        /// Each key becomes the option's value and each dictionary value becomes its display text,
        /// in the dictionary's enumeration order; an empty dictionary gives an empty list.
        /// </summary>
        private List<SilverComboBoxModel> GetCustomSources(Dictionary<string, string> custom)
        {
            List<SilverComboBoxModel> models = new List<SilverComboBoxModel>();
            foreach (KeyValuePair<string, string> option in custom)
            {
                models.Add(new SilverComboBoxModel()
                {
                    StringValue = option.Key,
                    Text = option.Value
                });
            }

            return models;
        }

        /// <summary>
        /// A null from the editor is ignored, so the previous InputValue stays in place.
        /// </summary>
        private void TextFormatValueChanged(string value, InputActionParameter parameter)
        {
            if (value != null)
            {
                parameter.InputValue = value;
            }
        }

        /// <summary>
        /// Walks every ToolbarCommand enum value in declaration order and keeps each one whose name
        /// exactly matches (case-sensitively) a configured string. For example, a configuration of
        /// "Italic","Bold","Bold","Foo" yields Bold then Italic: the order follows the enum, the
        /// duplicate collapses and the unknown name is dropped.
        /// </summary>
        private List<ToolbarItemModel> GetToolbarItems(InputActionParameter parameter)
        {
            List<string> tools = (parameter.InputSettings as InputTextSettings).RichtextEditorToolbar;
            List<ToolbarItemModel> items = new List<ToolbarItemModel>();
            if (tools != null && tools.Count > 0)
            {
                ToolbarCommand[] toolbarTools = (ToolbarCommand[])Enum.GetValues(typeof(ToolbarCommand));
                foreach (ToolbarCommand tool in toolbarTools)
                {
                    try
                    {
                        if (tools.Any(x => x == tool.ToString()))
                        {
                            items.Add(new ToolbarItemModel()
                            {
                                Command = tool
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            return items;
        }

        private async Task OnRemoveFile(RemovingEventArgs args, InputActionParameter parameter)
        {
            // This runs only after an upload, which is what turns InputValue into a
            // Dictionary<string, byte[]>. Entries are keyed by file name, and the lookup here uses
            // the uploader's file name as well.
            Dictionary<string, byte[]> dic = parameter.InputValue as Dictionary<string, byte[]>;
            // Only the first file in the removal event is handled. A key that is not in the
            // dictionary leaves it unchanged.
            Syncfusion.Blazor.Inputs.FileInfo fileInfo = args.FilesData.First();
            if (dic.ContainsKey(fileInfo.Name))
            {
                dic.Remove(fileInfo.Name);
            }
        }

        private async Task FileUploaderChanged(UploadChangeEventArgs args, InputActionParameter parameter)
        {
            // An existing dictionary is kept, so files from earlier change events build up in the
            // same InputValue; any other value is replaced with an empty one.
            if (!(parameter.InputValue is Dictionary<string, byte[]>))
            {
                parameter.InputValue = new Dictionary<string, byte[]>();
            }

            try
            {
                foreach (UploadFiles uploadFile in args.Files)
                {
                    // The number passed is the maximum byte count allowed for the read; a larger
                    // file makes the read throw, and the catch below handles it.
                    await using Stream stream = uploadFile.File.OpenReadStream(maxAllowedSize: 419430400);
                    Dictionary<string, byte[]> dic = (parameter.InputValue as Dictionary<string, byte[]>)!;
                    // The counter restarts for each file, so the suffixes are numbered per name.
                    int nameCounter = 1;
                    using MemoryStream ms =
                        new MemoryStream((int)Math.Min(uploadFile.FileInfo.Size, Int32.MaxValue));
                    await stream.CopyToAsync(ms);
                    byte[] bytes = ms.ToArray();
                    string fileName = uploadFile.FileInfo.Name;
                    // Suffixes are appended to the full name until it is unique. With "a.pdf" and
                    // "a.pdf-(1)" already stored, a third upload of "a.pdf" is stored as
                    // "a.pdf-(2)".
                    while (dic.ContainsKey(fileName))
                    {
                        fileName = $"{uploadFile.FileInfo.Name}-({nameCounter++})";
                    }

                    dic.Add(fileName, ms.ToArray());
                }

            }
            catch (Exception e)
            {
                // One catch covers the whole loop, so files stored before a failure stay in the
                // dictionary, later ones are skipped, and only the message is written to the
                // console.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Normalises InputValue to an int in place and returns it. Parsing uses integer styles and
        /// the current culture, so "12" gives 12 while "12.5" or "abc" become 0.
        /// </summary>
        private int IntInputValue(InputActionParameter parameter)
        {

            int result;
            if (int.TryParse(parameter.InputValue.ToString()!, out result))
            {
                parameter.InputValue = result;
            }
            else
            {
                result = 0;
                parameter.InputValue = result;
            }

            return result;

        }
        /// <summary>
        /// Like IntInputValue but for doubles: "12.5" gives 12.5 under a culture with a dot
        /// separator, and unparsable text becomes 0, which is then stored back.
        /// </summary>
        private double DoubleInputValue(InputActionParameter parameter)
        {
            double result;
            if (double.TryParse(parameter.InputValue.ToString()!, out result))
            {
                parameter.InputValue = result;
            }
            else
            {
                result = 0;
                parameter.InputValue = result;
            }
            return result;
        }


        private void DropdownValueChanged(SelectEventArgs<SilverComboBoxModel> args, InputActionParameter parameter)
        {
            parameter.InputValue = args.ItemData.StringValue;
        }

        private void ComboBoxValueChanged(SelectEventArgs<SilverComboBoxModel> args, InputActionParameter parameter)
        {
            parameter.InputValue = args.ItemData.StringValue;
        }

        /// <summary>
        /// The selected values are stored as the list itself, not as a joined string.
        /// </summary>
        private void ComboBoxMultiValueChanged(MultiSelectChangeEventArgs<List<string>> args, InputActionParameter parameter)
        {
            parameter.InputValue = args.Value;
        }

        /// <summary>
        /// Returns the stored array as is, or an empty array when InputValue holds anything else.
        /// </summary>
        String[] TagItems(InputActionParameter parameter)
        {
            if (parameter.InputValue is string[])
            {
                return (parameter.InputValue as string[])!;
            }
            return new string[0];
        }

        private void TagItemChanged(String[] tags, InputActionParameter parameter)
        {


            // Null entries are dropped and a new array replaces InputValue, so the stored array
            // never holds nulls after a change.
            List<string> tagItems = new List<string>();
            foreach (string tag in tags)
            {
                if (tag != null)
                {
                    tagItems.Add(tag);
                }
            }
            parameter.InputValue = tagItems.ToArray();


        }


        private void RadioButtonCheckChanged(string check, InputActionParameter parameter)
        {
            parameter.InputValue = check;
        }

        private ActionVariable? GetTargetVariable(SourceBaseSettings sourceSettings)
        {
            // The order of concatenation decides precedence: a cascaded variable wins over an
            // index variable, which wins over a plain incoming one with the same ID, because
            // FirstOrDefault takes the first match.
            List<ActionVariable> actionVars =
                  InputAction.IncomingCascadedVariables
                   .Concat(InputAction.IncomingIndexVariables)
                   .Concat(InputAction.IncomingVariable).ToList();

            ActionVariable? TargetVariable = actionVars.FirstOrDefault(av => av.ID == sourceSettings.TargetVariable);


            return TargetVariable;
        }

        private List<SilverComboBoxModel> GetSourceList(SourceBaseSettings sourceSettings)
        {
            // The result can be null when no incoming variable has the configured ID, and an
            // empty list is returned in that case.
            ActionVariable? TargetVariable = GetTargetVariable(sourceSettings);
            List<SilverComboBoxModel> list = new List<SilverComboBoxModel>();
            if (TargetVariable == null)
            {
                return list;
            }
            // Variable types without a case below yield an empty list.
            switch (TargetVariable.Type)
            {
                case ActionVariableTypes.BusinessEntityList:

                    // Each business entity supplies its display text as the label and its key
                    // property's string form as the value.
                    if (TargetVariable.Variable != null && (TargetVariable.Variable as List<Silver.BusinessEntities.SilverBusinessEntity>) != null)
                    {
                        List<Silver.BusinessEntities.SilverBusinessEntity> list1 = TargetVariable.Variable as List<Silver.BusinessEntities.SilverBusinessEntity>;
                        foreach (var item in list1)
                        {
                            list.Add(new SilverComboBoxModel()
                            {
                                Text = item.Data.DisplayText,
                                StringValue = item.Data.KeyProperty.ValueToString
                            });
                        }
                    }
                    break;
                case ActionVariableTypes.FileDictionary:
                    // File names serve as both label and value, so the selection is the dictionary
                    // key.
                    if (TargetVariable.Variable != null && (TargetVariable.Variable as Dictionary<string, byte[]>) != null)
                    {
                        Dictionary<string, byte[]> dic = TargetVariable.Variable as Dictionary<string, byte[]>;

                        foreach (KeyValuePair<string, byte[]> keyValuePair in dic)
                        {
                            list.Add(new SilverComboBoxModel()
                            {
                                Text = keyValuePair.Key,
                                StringValue = keyValuePair.Key

                            });
                        }
                    }
                    break;
                case ActionVariableTypes.DataTable:
                    if (TargetVariable.Variable != null && (TargetVariable.Variable as DataTable) != null)
                    {
                        DataTable table = TargetVariable.Variable as DataTable;
                        // Column 0 is the default for both id and text when no column name is set,
                        // so an unconfigured table shows its first column as both value and label.
                        // A misspelt name gives IndexOf -1, and then no options are listed.
                        int idColumn = 0;
                        int dataColumn = 0;
                        if (!string.IsNullOrEmpty(sourceSettings.DataTableIdColumn))
                        {
                            idColumn = table.Columns.IndexOf(sourceSettings.DataTableIdColumn);
                        }

                        if (!string.IsNullOrEmpty(sourceSettings.DataTableTextColumn))
                        {
                            dataColumn = table.Columns.IndexOf(sourceSettings.DataTableTextColumn);
                        }

                        // For example, with the id column set to "Code" at index 2 and no text
                        // column, each row gives Text row[0] and StringValue row[2].
                        if (idColumn >= 0 && dataColumn >= 0)
                        {
                            foreach (var item in table.Rows)
                            {
                                System.Data.DataRow dataRow = item as DataRow;
                                list.Add(new SilverComboBoxModel()
                                {
                                    Text = dataRow[dataColumn].ToString(),
                                    StringValue = dataRow[idColumn].ToString()
                                });
                            }
                        }
                    }
                    break;


            }
            return list;
        }

        private int IntegerMaxLength(InputNumericSettings inputSettings)
        {
            // When no bound is configured, the full int range is returned, so the control is
            // effectively unbounded on that side.
            return inputSettings.Max == null || inputSettings.Max.IntValue == null ? Int32.MaxValue : inputSettings.Max.IntValue.Value;
        }

        private int IntegerMinLength(InputNumericSettings inputSettings)
        {
            return inputSettings.Min == null || inputSettings.Min.IntValue == null ? Int32.MinValue : inputSettings.Min.IntValue.Value;
        }

        private double DecimalMaxLength(InputNumericSettings inputSettings)
        {
            return inputSettings.Max == null || inputSettings.Max.DoubleValue == null ? Double.MaxValue : inputSettings.Max.DoubleValue.Value;
        }

        private double DecimalMinLength(InputNumericSettings inputSettings)
        {
            // Double.MinValue is the most negative double, so a missing minimum allows any
            // negative value.
            return inputSettings.Min == null || inputSettings.Min.DoubleValue == null ? Double.MinValue : inputSettings.Min.DoubleValue.Value;
        }

        /// <summary>
        /// Writes to the component's own InputParameter rather than to a parameter passed in,
        /// unlike the per-parameter handlers above.
        /// </summary>
        private void IncomingSourceChanged(SelectEventArgs<SilverComboBoxModel> args)
        {
            InputParameter.InputValue = args.ItemData.StringValue;


        }

        private void RadioButtonCheckChanged(string buttonId)
        {
            InputParameter.InputValue = buttonId;
        }

        /// <summary>
        /// Besides answering whether the option is checked, this replaces a non-list InputValue
        /// with an empty List&lt;string&gt;. RadioMultiCheckChanged relies on that list existing,
        /// so this must run first.
        /// </summary>
        private bool RadioMultiChecked(string check, InputActionParameter parameter)
        {
            if (!(parameter.InputValue is List<string>))
            {
                parameter.InputValue = new List<string>();
            }

            if ((parameter.InputValue as List<string>).Any(value => value == check))
            {
                return true;
            }
            else
            {

                return false;
            }


        }

        private void RadioMultiCheckChanged(bool check, string value, InputActionParameter parameter)
        {
            // The same list is changed and then assigned back. When InputValue is not a
            // List<string>, neither branch changes anything.
            if (check)
            {
                List<string> values = parameter.InputValue as List<string>;
                if (values != null)
                {
                    values.Add(value);
                    parameter.InputValue = values;
                }

            }
            else
            {
                List<string> values = parameter.InputValue as List<string>;
                if (values != null)
                {
                    // List.Remove drops only the first matching entry.
                    values.Remove(value);
                    parameter.InputValue = values;
                }
            }
        }

        /// <summary>
        /// Reads the component's own InputParameter. A non-array value gives a one-element array
        /// whose only entry is null, which TagItemChanged filters out.
        /// </summary>
        String[] TagItems()
        {
            if (InputParameter.InputValue is string[])
            {
                return (InputParameter.InputValue as string[])!;
            }
            return new string[1];

        }

        private DateTime DateTimeMin(DateInputSettings dateInputSettings)
        {
            // A missing bound falls back to DateTime.MinValue, and in DateTimeMax to
            // DateTime.MaxValue, so the picker is open-ended on that side.
            return dateInputSettings.Min == null || dateInputSettings.Min.DateTimeValue == null ? DateTime.MinValue : dateInputSettings.Min.DateTimeValue.Value;
        }

        private DateTime DateTimeMax(DateInputSettings dateInputSettings)
        {
            return dateInputSettings.Max == null || dateInputSettings.Max.DateTimeValue == null ? DateTime.MaxValue : dateInputSettings.Max.DateTimeValue.Value;
        }
    }
}
