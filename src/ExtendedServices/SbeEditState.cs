/*
 * Holds the editing state of one business entity shown in a Blazor form. It keeps the entity and
 * its controller, the input components that registered themselves, the edit flags and the events
 * that the form's components raise and listen to. The write-only Add… properties collect the
 * inputs, and ValidateForm checks them before any save event is raised. The constructor subscribes
 * handlers to the action service's confirm, input, submit, download and loading requests, turning
 * them into dialogs, downloads or events of this state. Each of those handlers records its
 * request's cancellation source for InvokeCancel. Event triggers from the controller configuration
 * recompute target properties whenever a subscribed property's value changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Models.EditModel;
using Silver.Models.Template;
using Silver.Models.ViewModels;
using Silver.Services;
using Silver.Services.ActionTypes;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.Components.User;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Silver.Blazor.ExtendedServices
{
    public class SbeEditState : IDisposable
    {
        public BeViewPeriorityState PeriorityState { get; set; }
        public bool DesignerMode { get; set; } = false;
        public  BeCard Card { get; set; }
        public List<SilverInput> FormSilverInputs = new List<SilverInput>();
        /// <summary>
        /// OnLookupUpdated also walks this list to reload lookups that depend on the property just
        /// updated.
        /// </summary>
        public List<LookupInput> FormSilverLookupInputs = new List<LookupInput>();
        public List<FileInput> FormFileInputs = new List<FileInput>();
        public List<SilverDateRangePicker> DateRangeInputs = new List<SilverDateRangePicker>();
        public List<SilverSliderRange> SilverSliderRanges = new List<SilverSliderRange>();

        /// <summary>
        /// Write-only registration point: assigning an input adds it only when the equality check
        /// finds no matching entry, so assigning the same input twice leaves one entry.
        /// </summary>
        public SilverInput AddInputToList
        {
            set
            {
                if (!FormSilverInputs.Any(x => x == value))
                {
                    FormSilverInputs.Add(value);
                }
            }
        }
        /// <summary>
        /// Same add-once rule as AddInputToList, for lookup inputs.
        /// </summary>
        public LookupInput AddToLookupInput
        {
            set
            {
                if (!FormSilverLookupInputs.Any(x => x == value))
                {
                    FormSilverLookupInputs.Add(value);
                }
            }
        }
        /// <summary>
        /// Same add-once rule, for file inputs.
        /// </summary>
        public FileInput AddToFileInput
        {
            set
            {
                if (!FormFileInputs.Any(x => x == value))
                {
                    FormFileInputs.Add(value);
                }
            }
        }
        /// <summary>
        /// Same add-once rule, for date range pickers.
        /// </summary>
        public SilverDateRangePicker AddToDateRangePicker
        {
            set
            {
                if (!DateRangeInputs.Any(x => x == value))
                {
                    DateRangeInputs.Add(value);
                }
            }
        }
        /// <summary>
        /// Same add-once rule, for slider ranges.
        /// </summary>
        public SilverSliderRange AddToSilverSliderRanges
        {
            set
            {
                if (!SilverSliderRanges.Any(x => x == value))
                {
                    SilverSliderRanges.Add(value);
                }
            }
        }

        public bool ShowAsActionForm { get; set; } = false;
        public SilverBusinessController SilverBc { get; set; }
        /// <summary>Setting the entity wires the controller's event triggers to its properties.</summary>
        public SilverBusinessEntity Sbe
        {
            get => sbe;
            set
            {
                sbe = value;
                // A null entity is stored without wiring; wiring runs on every non-null
                // assignment, including the one made by the constructor.
                if (sbe != null) SubscribeEventTriggers(SilverBc, sbe);
            }
        }
        private SilverBusinessEntity sbe;

        public bool UpdateOnConfirm { get; set; } = true;

        /// <summary>
        /// Normally changed through SetSbeChange, which also raises OnSbeChange; UpdateItem,
        /// UpdateItems and OnLookupUpdated set it to true that way.
        /// </summary>
        public bool SbeChanged { get; set; } = false;

        public event Action<bool> OnSbeChange;
        public event Action<BusinessEntityProperty> OnInvalidProperty;

        public event Action OnDelete;

        public event Action OnSave;

        public event Action OnRefresh;

        public event Action OnRefreshRequest;
        public Silver.Core.Errors Errors { get; set; } 
        public event Action OnSaveAndCopy;
        public event Action OnSaveAndNew;



        public event Action<CardButton> OnActionButtonClick;

        public event Action<SilverCopyAction> OnCopyActionClick;

        public event Action<UserAction> OnUserActionClick;
        public event Action<string, InputAction, TaskCompletionSource<bool>,CancellationTokenSource> OnInputActionRequest;

        public event Action OnCancelClick;

        public event Action OnFormValidated;

        public event Action OnEditModeChange;
        public event Action<string> OnExtendedMethodClick;


        private bool editMode = false;

        /// <summary>
        /// Every assignment raises OnEditModeChange, even when the new value equals the old one.
        /// </summary>
        public bool EditMode
        {
            get
            {

                return editMode;
            }
            set
            {
                editMode = value;
                OnEditModeChange?.Invoke();
            }
        }


        public List<UserAction> UserActions { get; set; }
        public List<EventAction> EventActions { get; set; }
        /// <summary>
        /// Assigned only in the constructor; used to load the user actions and again when one of
        /// them is run.
        /// </summary>
        public SilverSolution Solution { get; private set; }
        public GridLayoutModel SbeDetailsLayout { get; set; }


        /// <summary>
        /// The constructor gives each state a new Guid; the download handler acts only on requests
        /// carrying this id, and ClickUserActionButton passes it to the action service.
        /// </summary>
        public Guid StateId { get; set; }
        /// <summary>
        /// Receives every loading notice forwarded from the action service's OnLoading, together
        /// with its state id and cancellation source.
        /// </summary>
        public Action<bool, string,Guid,CancellationTokenSource> OnLoading { get; set; }
        private IMathService mathService;
        private readonly IActionService actionService;
        private readonly SfDialogService dialogService;
        private readonly ISilverJsHandler silverJsHandler;
        private IValueEvaluatorService valueEvaluatorService;
        /// <summary>
        /// Holds the cancellation source of whichever action-service request arrived last;
        /// InvokeCancel cancels only that one.
        /// </summary>
        private CancellationTokenSource cancelationTokenSource;

        public event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;

        /// <summary>
        /// The handlers are kept in fields so Dispose can unsubscribe the very same delegate
        /// instances; a new lambda with the same body would not match and would stay subscribed.
        /// </summary>
        private Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource> confirmActionHandler;
        private Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> inputActionHandler;
        private Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> sbeFormSubmitHandler;
        private Action<Guid, string, byte[], TaskCompletionSource<bool>?, CancellationTokenSource> downloadFileHandler;
        private Action<bool, string, Guid, CancellationTokenSource> loadingHandler;

        /// <summary>
        /// The action-service handlers subscribed here stay until Dispose, which the owner of the
        /// state calls when it replaces or drops it.
        /// </summary>
        public SbeEditState(SilverSolution solution, SilverBusinessController SilverBc, SilverBusinessEntity sbe, BeCard card, IServiceProvider serviceProvider)
        {
            StateId = Guid.NewGuid();
            Solution = solution;
            this.SilverBc = SilverBc;
            // SilverBc is assigned first because the Sbe setter passes it to
            // SubscribeEventTriggers and reads its configuration.
            Sbe = sbe;
            // PeriorityState has no initializer, so at this point it is null and a fresh instance
            // is always created.
            PeriorityState ??= new BeViewPeriorityState();
            Card = card;
            mathService = serviceProvider.GetRequiredService<IMathService>();
            actionService = serviceProvider.GetRequiredService<IActionService>();
            dialogService = serviceProvider.GetRequiredService<SfDialogService>();
            silverJsHandler = serviceProvider.GetRequiredService<ISilverJsHandler>();
            // This dereferences sbe, so a null entity makes construction throw even though the Sbe
            // setter accepts null.
            UserActions = actionService.GetUserActions(solution, sbe.Configuration.Name);
            valueEvaluatorService = serviceProvider.GetRequiredService<IValueEvaluatorService>();

            // Shows a centred dialog. A ConfirmAction also gets a cancel button styled from its
            // discard style and yields the user's choice. Any other AlertAction is shown as an
            // alert and yields true. The result goes back through the TaskCompletionSource that
            // the action service supplied.
            actionService.OnConfirmActionRequest += confirmActionHandler = async (AlertAction AlertAction, TaskCompletionSource<bool> taskCompletionSource,CancellationTokenSource ct) =>
            {
                cancelationTokenSource = ct;
                DialogOptions dialogOptions = new DialogOptions()
                {
                    Position = new() { X = "center", Y = "center" },
                    PrimaryButtonOptions = new()
                    {
                        IconCss = AlertAction.ConfirmButtonStyle.Icon,
                        Content = AlertAction.ConfirmButtonStyle.ButtonText
                    }
                };
                bool result = false;
                if (AlertAction is ConfirmAction confirmAction)
                {
                    dialogOptions.CancelButtonOptions = new()
                    {
                        IconCss = (confirmAction).DiscardButtonStyle.Icon,
                        Content = (confirmAction).DiscardButtonStyle.ButtonText
                    };
                    await Task.Delay(100);
                    result = await dialogService.ConfirmAsync(AlertAction.Message.Result.ToString(), AlertAction.Title.Result.ToString(), dialogOptions);
                }
                else
                {
                    await dialogService.AlertAsync(AlertAction.Message.Result.ToString(), AlertAction.Title.Result.ToString(), dialogOptions);
                    result = true;
                }
                taskCompletionSource.SetResult(result);
               
               
            };
            // Forwards input requests to this state's OnInputActionRequest after a short delay.
            // Nothing here completes the TaskCompletionSource; that is left to the subscriber.
            actionService.OnInputActionRequest += inputActionHandler = async (string userActionId, InputAction inputAction, TaskCompletionSource<bool> taskCompletionSource, CancellationTokenSource ct) =>
            {
                cancelationTokenSource = ct;
                await Task.Delay(100);
                OnInputActionRequest?.Invoke(userActionId, inputAction, taskCompletionSource,ct);
            };

            // Forwards form-submit requests in the same way; the subscriber receives the
            // TaskCompletionSource through which a SilverActionResult flows back.
            actionService.OnSbeFormSubmit += sbeFormSubmitHandler = async (string userActionId, SilverActionRequest updateEntityformAction, TaskCompletionSource<SilverActionResult> taskCompletionSource, CancellationTokenSource ct) =>
            {
                cancelationTokenSource = ct;
                await Task.Delay(100);
                OnSbeFormSubmit?.Invoke(userActionId, updateEntityformAction, taskCompletionSource,ct);
            };
            // When several states are alive, only the one whose StateId matches the request's id
            // starts the browser download and completes the source with true. The others ignore
            // the request but still record its cancellation source.
            actionService.OnDownloadFile += downloadFileHandler = async (Guid stateid,string filename, byte[] data, TaskCompletionSource<bool>? taskCompletionSource, CancellationTokenSource ct) =>
            {
                cancelationTokenSource = ct;
                if (StateId == stateid)
                {
                    await silverJsHandler.DownloadFileFromByteArray(filename, data);

                    taskCompletionSource.SetResult(true);
                }
            };
            // Unlike downloads, loading notices are not filtered by id; the id is passed on so the
            // OnLoading subscriber can decide whether it applies.
            actionService.OnLoading += loadingHandler = (bool state, string message,Guid stateId, CancellationTokenSource ct) => {
                cancelationTokenSource = ct;
                OnLoading?.Invoke(state, message,stateId, ct);
            };
            // A details layout is looked up only when the main entity's mapping names one. It must
            // match both that layout id and the entity name, and SbeDetailsLayout stays null when
            // nothing matches.
            if (SilverBc.MainBusinessEntity.ConfigurationMapping.DetailsPageLayout != null)
            {
                var slnService = serviceProvider.GetRequiredService<ISolutionService>();
                var slnConfigs = slnService.GetSolutionConfigurations(solution);
                if (slnConfigs.BusinessEntityGridLayouts != null)
                {
                    SbeDetailsLayout = slnConfigs.BusinessEntityGridLayouts.FirstOrDefault(x => x.Id == SilverBc.MainBusinessEntity.ConfigurationMapping.DetailsPageLayout && x.BusinessEntity == SilverBc.MainBusinessEntity.Configuration.BusinessEntityName);
                }
            }

        }
        /// <summary>
        /// For each entity property that some event trigger names as its subscriber (matched on
        /// BaseMappingBaseEntityPropertyName), this attaches an OnValueChange handler that
        /// recomputes the target of each of those triggers. Only triggers with ValueType "dynamic"
        /// change anything. Nothing is wired when the trigger list is null or empty.
        /// </summary>
        void SubscribeEventTriggers(SilverBusinessController silverBc, SilverBusinessEntity sbe)
        {
            if (silverBc.Configuration.EventTriggers != null)
            {
                if (silverBc.Configuration.EventTriggers.EventTrigger.Count > 0)
                {
                    foreach (var property in sbe.Data.Properties)
                    {
                        var subscriberEventTrigger = silverBc.Configuration.EventTriggers.EventTrigger.Where(x => x.SubscriberName == property.BaseMappingBaseEntityPropertyName).ToList();
                        if (subscriberEventTrigger.Count > 0)
                        {
                            BaseAction action = new BaseAction();

                            // One BaseAction is created per subscribing property and reused on
                            // each of its changes. It exposes the entity data to expression
                            // evaluation as the variable "Local:" plus the configuration name.
                            action.LocalVariables.Add(new ActionVariable(action, "Local:" + sbe.Configuration.Name, sbe.Data, ActionVariableTypes.BusinessEntity));

                            property.OnValueChange += () =>
                            {
                                foreach (EventTrigger et in subscriberEventTrigger)
                                {
                                    var target = sbe.Data.Property(et.TargetName);

                                    if (et.ValueType == "dynamic")
                                    {

                                        // The evaluated expression text for the target value; how
                                        // it is handled depends on the target property's data type.
                                        string value = valueEvaluatorService.GetParameterValue(et.DynamicValue, action);

                                        // Float targets, and int targets not treated as boolean,
                                        // take the math path. An int flagged TreatAsBoolean falls
                                        // through to the plain text assignment at the end.
                                        if (target.Mapping.DataType == "float" || (target.Mapping.DataType == "int" && !target.Mapping.Base.TreatAsBoolean))
                                        {


                                            // A result other than Ok leaves the target unchanged.
                                            SilverActionResult expressionResult = mathService.CalculateExpression(value);
                                            if (expressionResult.Result == SilverActionResult.SilverActionsResults.Ok)
                                            {
                                                // Comparing string forms skips the write when the
                                                // target already shows the same text as the result.
                                                if (target.ValueToString != expressionResult.ResultObject.ToString())
                                                {
                                                    if (target.Mapping.DataType == "int")
                                                    {

                                                        // If the result is a double, Convert.ToInt32 rounds
                                                        // to nearest with halves to even (6.5 gives 6, 7.5
                                                        // gives 8). The value is then clamped to the input's
                                                        // MinValue and MaxValue, each converted the same
                                                        // way; a result of 12.4 with MaxValue 10 becomes 12,
                                                        // then 10.
                                                        int expressionResultValue = Convert.ToInt32(expressionResult.ResultObject);
                                                        double? minValueProperty = target.Mapping.Input.MinValue;
                                                        double? maxValueProperty = target.Mapping.Input.MaxValue;
                                                        if (minValueProperty != null && expressionResultValue < Convert.ToInt32(minValueProperty.Value))
                                                        {
                                                            expressionResultValue = Convert.ToInt32(minValueProperty.Value);
                                                        }
                                                        if (maxValueProperty != null && expressionResultValue > Convert.ToInt32(maxValueProperty.Value))
                                                        {
                                                            expressionResultValue = Convert.ToInt32(maxValueProperty.Value);
                                                        }
                                                        target.Value = expressionResultValue;
                                                    }
                                                    else
                                                    {
                                                        // Float targets are clamped the same way without
                                                        // rounding; for example 3.7 with MinValue 5 becomes
                                                        // 5.
                                                        double expressionResultValue = Convert.ToDouble(expressionResult.ResultObject);
                                                        double? minValueProperty = target.Mapping.Input.MinValue;
                                                        double? maxValueProperty = target.Mapping.Input.MaxValue;
                                                        if (minValueProperty != null && expressionResultValue < minValueProperty)
                                                        {
                                                            expressionResultValue = (double)minValueProperty;
                                                        }
                                                        if (maxValueProperty != null && expressionResultValue > maxValueProperty)
                                                        {
                                                            expressionResultValue = (double)maxValueProperty;
                                                        }
                                                        target.Value = expressionResultValue;
                                                    }
                                                }
                                            }
                                        }
                                        else if (target.Mapping.DataType == "datetime" || target.Mapping.DataType == "date")
                                        {
                                            DateTime convertedDatetime;
                                            // Parsed with the current culture; text that does not
                                            // parse leaves the target unchanged.
                                            if (DateTime.TryParse(value, out convertedDatetime))
                                            {
                                                target.Value = convertedDatetime;
                                            }
                                        }
                                        else
                                        {

                                            // Any other data type, including boolean-treated ints,
                                            // receives the evaluated text as is.
                                            target.Value = value;

                                        }
                                    }

                                }
                            };
                        }


                    }
                }
            }
        }
        

        /// <summary>Removes this state's handlers from the action service, so a dropped state handles no more requests.</summary>
        public void Dispose()
        {
            actionService.OnConfirmActionRequest -= confirmActionHandler;
            actionService.OnInputActionRequest -= inputActionHandler;
            actionService.OnSbeFormSubmit -= sbeFormSubmitHandler;
            actionService.OnDownloadFile -= downloadFileHandler;
            actionService.OnLoading -= loadingHandler;
        }

        /// <summary>
        /// OnSbeChange is raised on every call, for false as well as true, so clearing the flag
        /// also notifies subscribers.
        /// </summary>
        public void SetSbeChange(bool change)
        {
            SbeChanged = change;
            OnSbeChange?.Invoke(SbeChanged);
           
        }
        /// <summary>
        /// Cancels only the source from the most recent action-service request. A null or already
        /// cancelled source is left alone, so a second call does nothing.
        /// </summary>
        public void InvokeCancel()
        {

            if (cancelationTokenSource != null && !cancelationTokenSource.IsCancellationRequested)
            {
                cancelationTokenSource.Cancel();
            }
        }
        public void NotifyActionButtonClick(CardButton button)
        {
            OnActionButtonClick?.Invoke(button);
        }

        public void ClickSilverCopyAction(SilverCopyAction sca)
        {
            OnCopyActionClick?.Invoke(sca);
        }

        /// <summary>
        /// The user action is awaited before OnUserActionClick fires, so an exception from
        /// RunUserAction means the event is not raised.
        /// </summary>
        public async Task ClickUserActionButton(UserAction ua)
        {
            await actionService.RunUserAction(Solution, ua, Sbe.Data,StateId);
            OnUserActionClick?.Invoke(ua);
        }

        public void NotifyOnRefresh()
        {

            OnRefresh?.Invoke();
        }

        public void RequestRefresh()
        {

            OnRefreshRequest?.Invoke();
        }

        public void ClickCancel()
        {
            OnCancelClick?.Invoke();
        }

        /// <summary>
        /// The save event fires only when ValidateForm passes; validation raises OnFormValidated
        /// either way.
        /// </summary>
        public async Task NotifyOnSave()
        {
            var isValid = await ValidateForm();
            if (isValid)
            {
                OnSave?.Invoke();
            }
        }
        public void NotifyOnDelete()
        {
            OnDelete?.Invoke();
        }
        /// <summary>
        /// Same validation gate as NotifyOnSave.
        /// </summary>
        public async Task NotifyOnSaveAndCopy()
        {
            var isValid = await ValidateForm();
            if (isValid)
            {
                OnSaveAndCopy?.Invoke();
            }
        }
        /// <summary>
        /// Same validation gate as NotifyOnSave.
        /// </summary>
        public async Task NotifyOnSaveAndNew()
        {
            var isValid = await ValidateForm();
            if (isValid)
            {
                OnSaveAndNew?.Invoke();
            }
        }

        public void NotifyOnExtendedMethodClick(string extendedMethodName)
        {
            OnExtendedMethodClick?.Invoke(extendedMethodName);
        }
        /// <summary>
        /// Writes both the stored value and the lookup value. It then reloads, one after another,
        /// the registered lookup inputs whose property filters on the updated one. Finally it marks
        /// the entity changed.
        /// </summary>
        public async Task OnLookupUpdated(string propertyName, object value, object lookupValue)
        {
            var propertyUpdated = Sbe.Data.Property(propertyName);
            propertyUpdated.Value = value;
            propertyUpdated.LookUpValue = lookupValue;

            // A property depends on the updated one when one of its OleDB where appends has
            // FieldValueFunction "BusinessEntityProperty:" plus the updated mapping name; for
            // mapping name Country that is "BusinessEntityProperty:Country". Properties without a
            // lookup are filtered out before Domains is read.
            var propertiesToUpdate = Sbe.Data.Properties.Where(x => x.Mapping.Input.LookUp != null && x.Mapping.Input.LookUp.Domains.OleDB.QueryExtensions.Where.Appends.Any(a => a.FieldValueFunction == "BusinessEntityProperty:" + propertyUpdated.MappingPropertyName));
            if (propertiesToUpdate != null)
            {
                foreach (var lookupInput in FormSilverLookupInputs)
                {
                    // An input is matched to the dependent properties through its Sbep, by object
                    // equality.
                    if (propertiesToUpdate.Any(x => x == lookupInput.Sbep))
                    {
                        await lookupInput.LoadLookup(false);
                    }

                }
            }
            SetSbeChange(true);
        }

        /// <summary>
        /// Looks the property up by name; the change flag is set even when the value written is the
        /// same.
        /// </summary>
        public void UpdateItem(string propertyName, object value)
        {
            Sbe.Data.Property(propertyName).Value = value;
            SetSbeChange(true);
        }

        /// <summary>
        /// Writes all values, then raises OnSbeChange once rather than once per property; an empty
        /// dictionary still marks the entity changed.
        /// </summary>
        public void UpdateItems(Dictionary<string, object> properties)
        {
            foreach (var item in properties)
            {
                Sbe.Data.Property(item.Key).Value = item.Value;
            }
            SetSbeChange(true);
        }
        /// <summary>
        /// There is no early exit: Validate is called on every registered input even after one has
        /// failed.
        /// </summary>
        public async Task<bool> ValidateForm()
        {
            bool isValid = true;
            foreach (var silverInput in FormSilverInputs)
            {
                if (!silverInput.Validate())
                {
                    isValid = false;
                }
            }
            foreach (var lookupInput in FormSilverLookupInputs)
            {
                if (!lookupInput.Validate())
                {
                    isValid = false;
                }
            }
            foreach (var fileInput in FormFileInputs)
            {
                if (!fileInput.Validate())
                {
                    isValid = false;
                }
            }
            foreach (var dtInput in DateRangeInputs)
            {
                if (!dtInput.Validate())
                {
                    isValid = false;
                }
            }
            // A value its data type can't read (e.g. ?Quantity=abc) blocks the save; its input shows why.
            if (!Sbe.Data.Properties.All(HasTypedValue))
            {
                isValid = false;
            }
            // Raised after all checks, whether the form turned out valid or not.
            OnFormValidated?.Invoke();
            return isValid;

        }

        /// <summary>Empty values, booleans and values readable as the property's int, float or date type.</summary>
        private static bool HasTypedValue(BusinessEntityProperty p) => p.Value is null or bool or DateTime || p.ValueToString == "" || p.MappingDataType switch
        {
            "int" or "float" => double.TryParse(p.ValueToString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _),
            "date" or "datetime" => DateTime.TryParse(p.ValueToString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _),
            _ => true
        };

        /// <summary>
        /// HideFromUI is checked first. Otherwise the entity's own edit mode selects ShowOnAddNew
        /// or ShowOnUpdate, and any other edit mode shows the property.
        /// </summary>
        public bool IsVisible(BusinessEntityProperty sbep)
        {
            if (sbep.HideFromUI)
            {
                return false;
            }
            if (Sbe.Data.EditMode == EditModes.AddNew && !sbep.Mapping.Input.ShowOnAddNew)
            {
                return false;
            }
            if (Sbe.Data.EditMode == EditModes.Update && !sbep.Mapping.Input.ShowOnUpdate)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two different modes are involved: this state's EditMode flag and the entity's
        /// Data.EditMode. An Update entity also needs EditableOnUpdate, while an AddNew entity is
        /// editable whenever the property is not read-only and the flag is on.
        /// </summary>
        public bool IsEditMode(BusinessEntityProperty sbep)
        {
            if (sbep.ReadOnly)
            {
                return false;
            }
            if (!EditMode)
            {
                return false;
            }
            if (Sbe.Data.EditMode == EditModes.Update && !sbep.Mapping.Input.EditableOnUpdate)
            {
                return false;
            }
            return true;
        }

    }
}
