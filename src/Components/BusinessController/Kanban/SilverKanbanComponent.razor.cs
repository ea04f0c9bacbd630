/*
 * Loads the business controller's records and shows them as cards on a Syncfusion Kanban board
 * whose columns, swimlanes and card settings come from the controller's Kanban configuration.
 * Cards and columns are matched by display text: configured status values and each record's stored
 * status are turned into lookup texts through statusFields. Moving a card turns the column text
 * back into a stored value, saves the record and reloads everything. Double-clicking a card sets
 * SbeEditState, which adds a modal dialog that edits the record; closing it disposes that state
 * and reloads. With a matching card template, cards are drawn through per-record edit states in
 * cardStates, which are rebuilt on each load and released on Dispose.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.EditModel.Controller;
using Silver.Models.ViewModels;
using Silver.Services;
using Syncfusion.Blazor.Kanban;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Syncfusion.Blazor.Popups;
using static Silver.Api.ControllerApi;

namespace Silver.Blazor.Components.BusinessController.Kanban;

public class SilverKanbanComponent : SilverSolutionComponentBase, IDisposable
{
	[Inject] IServiceProvider serviceProvider { get; set; } = null!;
	[Inject] IControllerService controllerService { get; set; } = null!;
	[Inject] ISolutionService solutionService { get; set; } = null!;
    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState? SbeEditState { get; set; }

    [CascadingParameter(Name = "SilverBc")]
    public SilverBusinessController? SilverBc { get; set; }

    [CascadingParameter(Name = "SearchFields")]
    public List<SearchFieldModel>? SearchFields { get; set; }

    public List<KanbanTaskModel> Tasks { get; set; }

    public List<SilverComboBoxModel> statusFields;
    public SilverBusinessEntityList Sbel;
    // With a card template, each card's edit state (its record and the template), by card id.
    private Dictionary<string, SbeEditState> cardStates = new();

    public class KanbanTaskModel
    {
	    public string Id { get; set; }
	    public string Status { get; set; }
	    public string StatusId { get; set; }
	    public string Summary { get; set; }
	    public string Swimlane { get; set; }

	    public string HeaderField { get; set; } = "";

	    public KanbanTaskModel()
	    {

	    }

	    public KanbanTaskModel(SilverBusinessEntity sbe, KanbanModel kanBan)
	    {
		    UpdateData(sbe, kanBan);
	    }

	    public void UpdateData(SilverBusinessEntity sbe, KanbanModel kanBan)
	    {
		    // Status falls back to ValueToString when there is no lookup value, like the other
		    // fields.
		    Status = sbe.Data.Property(kanBan.ColumnsSource).LookUpValue?.ToString() ?? sbe.Data.Property(kanBan.ColumnsSource).ValueToString;
			// StatusId keeps the raw stored value, while Status above holds the display text that
			// the board uses to place the card in a column.
			StatusId = sbe.Data.Property(kanBan.ColumnsSource).ValueToString;

		    if (sbe.Data.Property(kanBan.ContentField).LookUpValue != null)
		    {
			    Summary = sbe.Data.Property(kanBan.ContentField).LookUpValue.ToString();
		    }
		    else
		    {
			    Summary = sbe.Data.Property(kanBan.ContentField).ValueToString;
		    }


		    if (kanBan.ShowHeader)
		    {
				if (sbe.Data.Property(kanBan.HeaderField).LookUpValue != null)
				{
					HeaderField = sbe.Data.Property(kanBan.HeaderField).LookUpValue.ToString();
				}
				else
				{
					HeaderField = sbe.Data.Property(kanBan.HeaderField).ValueToString;
				}	   
		    }

		    // The key value as a string identifies the card; it is used to find the record again
		    // in Sbel and the card's entry in cardStates.
		    Id = sbe.Data.KeyProperty.ValueToString;

		    // Swimlane is filled only when a swimlane property is configured; otherwise it stays
		    // null, matching the render step that adds swimlane settings under the same condition.
		    if (kanBan.Swimlane != null && kanBan.Swimlane.Length > 0)
		    {
			    BusinessEntityProperty p = sbe.Data.Property(kanBan.Swimlane);
			    if (p.LookUpValue != null)
			    {
				    Swimlane = p.LookUpValue.ToString();
			    }
			    else
			    {
				    Swimlane = p.ValueToString;
			    }
		    }
	    }
    }

    protected override async Task OnInitializedAsync()
    {
		await LoadData();
    }

    public async Task LoadData()
    {
		// When the configured column property is not found, statusFields stays null and
		// BuildRenderTree draws nothing, because column keys cannot be translated without the
		// lookup list.
		BusinessEntityProperty? property =  SilverBc.MainBusinessEntity.Data.Property(SilverBc.Configuration.Kanban.ColumnsSource);

		if (property != null)
		{
			// The column property's input lookup names the list whose entries pair a stored
			// StringValue with its displayed Text.
			string lookupName = property.Base.InputLookUp.Configuration.Name;

			statusFields =	await controllerService.GetLookupComboBox(Solution,
				lookupName);
		}

		// The record set is filtered by the cascaded SearchFields, so a new search followed by
		// LoadData changes which cards appear.
		Sbel = await controllerService.GetSbelAsync(SilverBc.Configuration.Name,
			SearchFields, null, null, 0, 1000);


		// Tasks is replaced instead of updated, so after each load every card model is rebuilt
		// from the freshly fetched records.
		Tasks = new();
		foreach (SilverBusinessEntity sbe in Sbel)
		{
			Tasks.Add(new KanbanTaskModel(sbe, SilverBc.Configuration.Kanban));
		}
		// The previous card states are released before the dictionary is rebuilt below; without
		// this they would be dropped undisposed.
		foreach (SbeEditState state in cardStates.Values) state.Dispose();
		// The template is found by comparing each card's ControlId, as a string, with the
		// configured CardTemplate; no match leaves cardStates empty and every card uses the
		// default body.
		Silver.Models.Template.BeCard? card = solutionService.GetSolutionConfigurations(Solution).BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == SilverBc.Configuration.Kanban.CardTemplate);
		// Keyed by the same key string as KanbanTaskModel.Id; ToDictionary throws on a repeated
		// key, so key values in Sbel must be distinct.
		cardStates = card == null ? new() : Sbel.ToDictionary(sbe => sbe.Data.KeyProperty.ValueToString, sbe => new SbeEditState(Solution, SilverBc, sbe, card, serviceProvider));

		await Task.Delay(100);
		await InvokeAsync(StateHasChanged);
    }

    public List<string> GetKeyFields(List<string> values)
    {
	    List<string> returnValue = new List<string>();

	    foreach (string value in values)
	    {
		    // Maps stored values to lookup texts so column keys match the cards' Status text; for
		    // example value "2" with an entry whose StringValue is "2" and Text is "Done" gives
		    // "Done".
		    returnValue.Add(statusFields.FirstOrDefault(x => x.StringValue == value).Text);
	    }

		return returnValue;
    }

    public async Task ActionBeginHandler(ActionEventArgs<KanbanTaskModel> args)
    {
		switch(args.RequestType)
		{
			// Only card updates are handled here; every other request type passes through
			// unchanged.
			case "updateCard" :

				foreach (KanbanTaskModel changedRecord in args.ChangedRecords)
				{
					KanbanTaskModel taskModel = Tasks.FirstOrDefault(x => x.Id == changedRecord.Id);

					SilverBusinessEntity sbe = Sbel.FirstOrDefault(x => x.Data.KeyProperty.ValueToString == changedRecord.Id);

					// Reverse of GetKeyFields: the text of the column the card was dropped in
					// becomes the stored value, so "Done" gives back "2" in the example above.
					string newStatusID = statusFields.FirstOrDefault(x => x.Text == changedRecord.Status).StringValue;

					sbe.Data.Property(SilverBc.Configuration.Kanban.ColumnsSource).Value = newStatusID;

					await controllerService.UpdateSbeAsync(sbe.Data, true, true);

					// Reloading after each save rebuilds Tasks, Sbel and cardStates, so the board
					// reflects the stored data; the loop itself runs over args.ChangedRecords,
					// which the reload does not replace.
					await LoadData();
				}

				break;
		}
    }

    public async Task OnCardDoubleClick(CardClickEventArgs<KanbanTaskModel> args)
    {
	    // Cancelling stops the board's own double-click handling so that the dialog drawn by this
	    // component is used instead.
	    args.Cancel = true;

	    SilverBusinessEntity sbe = Sbel.FirstOrDefault(x => x.Data.KeyProperty.ValueToString == args.Data.Id);

	    // Setting SbeEditState makes the next render add the modal dialog for this record; no card
	    // template is passed.
	    SbeEditState = new SbeEditState(Solution, SilverBc, sbe, null, serviceProvider);

	    await InvokeAsync(StateHasChanged);
    }

    public async Task OnDragStop(DragEventArgs<KanbanTaskModel> args)
    {
	    
    }

    /// <summary>Releases the cards' edit states.</summary>
    public void Dispose()
    {
	    foreach (SbeEditState state in cardStates.Values) state.Dispose();
    }

    /// <summary>
    /// Reached from an overlay click, from the dialog closing and from BEView completing; after the
    /// first call the state is null, so later calls skip disposal and only reload.
    /// </summary>
    private async Task CloseUpsertSbePopup()
    {
	    SbeEditState?.Dispose();
	    SbeEditState = null;

	    await LoadData();
    }


    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
	    // The Tasks count line and the board are drawn only after statusFields has loaded, since
	    // column keys are built from it.
	    if (statusFields != null)
	    {
		    __builder.OpenElement(0, "div");
		    __builder.AddContent(1, Tasks?.Count);
		    __builder.AddContent(2, ";");
		    __builder.CloseElement();

		    __builder.OpenComponent<SfKanban<KanbanTaskModel>>(3);
		    __builder.AddAttribute(4, "EnableTooltip", SilverBc.Configuration.Kanban.EnableTooltip);
		    // Columns match cards by the Status display text, not by the stored StatusId.
		    __builder.AddAttribute(5, "KeyField", "Status");
		    __builder.AddAttribute(6, "DataSource", (IEnumerable<KanbanTaskModel>)Tasks);
		    __builder.AddAttribute(7, "ChildContent", (RenderFragment)(kanbanBuilder =>
		    {
			    if (SilverBc.Configuration.Kanban.Swimlane != null && SilverBc.Configuration.Kanban.Swimlane.Length > 0)
			    {
				    kanbanBuilder.OpenComponent<KanbanSwimlaneSettings>(8);
				    kanbanBuilder.AddAttribute(9, "KeyField", "Swimlane");
				    kanbanBuilder.CloseComponent();
			    }

			    kanbanBuilder.OpenComponent<KanbanColumns>(10);
			    kanbanBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(columnsBuilder =>
			    {
				    foreach (Silver.Models.EditModel.Controller.KanbanColumn item in SilverBc.Configuration.Kanban.KanbanColumns.Columns)
				    {
					    columnsBuilder.OpenComponent<Syncfusion.Blazor.Kanban.KanbanColumn>(12);
					    // The header text is left empty because the Template below draws the
					    // column icon and title itself.
					    columnsBuilder.AddAttribute(13, "HeaderText", "");
					    columnsBuilder.AddAttribute(14, "AllowAdding", item.AllowAdd);
					    columnsBuilder.AddAttribute(15, "AllowToggle", item.AllowToggle);
					    columnsBuilder.AddAttribute(16, "IsExpanded", item.IsExpanded);
					    // Configured values become lookup texts so they match Status; transition
					    // columns are converted the same way.
					    columnsBuilder.AddAttribute(17, "KeyField", GetKeyFields(item.SelectedValues));
					    columnsBuilder.AddAttribute(18, "TransitionColumns", GetKeyFields(item.TransitionValues));
					    columnsBuilder.AddAttribute(19, "Template", (RenderFragment<Syncfusion.Blazor.Kanban.KanbanColumn>)(context => headerBuilder =>
					    {
						    headerBuilder.OpenElement(20, "div");
						    headerBuilder.AddAttribute(21, "class", "header-template-wrap");
						    headerBuilder.OpenElement(22, "div");
						    headerBuilder.OpenElement(23, "i");
						    headerBuilder.AddAttribute(24, "class", item.Icon);
						    headerBuilder.CloseElement();
						    headerBuilder.CloseElement();
						    headerBuilder.OpenElement(25, "div");
						    headerBuilder.AddAttribute(26, "class", "header-text");
						    headerBuilder.AddContent(27, item.Title);
						    headerBuilder.CloseElement();
						    headerBuilder.CloseElement();
					    }));
					    columnsBuilder.CloseComponent();
				    }
			    }));
			    kanbanBuilder.CloseComponent();

			    kanbanBuilder.OpenComponent<KanbanCardSettings>(28);
			    kanbanBuilder.AddAttribute(29, "ShowHeader", SilverBc.Configuration.Kanban.ShowHeader);
			    // The card header shows the record key, and the card body falls back to the
			    // Summary text.
			    kanbanBuilder.AddAttribute(30, "HeaderField", "Id");
			    kanbanBuilder.AddAttribute(31, "ContentField", "Summary");
			    kanbanBuilder.AddAttribute(32, "Template", (RenderFragment<object>)(context => cardBuilder =>
			    {
				    // A configured CardTemplate is drawn for the card's record; without one, or
				    // when it names no card, a default card body is drawn.
				    KanbanTaskModel t = (KanbanTaskModel)context;
				    // Without an edit state for this card id, a plain div with the card's Summary
				    // is drawn.
				    if (!cardStates.TryGetValue(t.Id, out SbeEditState cardState))
				    {
					    cardBuilder.OpenElement(33, "div");
					    cardBuilder.AddAttribute(34, "class", "p-2");
					    cardBuilder.AddAttribute(35, "id", t.Id);
					    cardBuilder.AddContent(36, t.Summary);
					    cardBuilder.CloseElement();
				    }
				    else
				    {
					    // The card's own edit state is cascaded under "SbeEditState" so
					    // BeTemplateView draws the record with the configured template.
					    cardBuilder.OpenComponent<CascadingValue<SbeEditState>>(100);
					    cardBuilder.AddAttribute(101, "Name", "SbeEditState");
					    cardBuilder.AddAttribute(102, "Value", cardState);
					    cardBuilder.AddAttribute(103, "ChildContent", (RenderFragment)(stateBuilder =>
					    {
						    stateBuilder.OpenComponent<BeTemplateView>(104);
						    stateBuilder.CloseComponent();
					    }));
					    cardBuilder.CloseComponent();
				    }
			    }));
			    kanbanBuilder.CloseComponent();

			    kanbanBuilder.OpenComponent<KanbanEvents<KanbanTaskModel>>(37);
			    kanbanBuilder.AddAttribute(38, "ActionBegin", EventCallback.Factory.Create<ActionEventArgs<KanbanTaskModel>>(this, ActionBeginHandler));
			    kanbanBuilder.AddAttribute(39, "CardDoubleClick", EventCallback.Factory.Create<CardClickEventArgs<KanbanTaskModel>>(this, OnCardDoubleClick));
			    kanbanBuilder.CloseComponent();
		    }));
		    __builder.CloseComponent();
		    
		    // The dialog exists only while SbeEditState is set, so clearing it in
		    // CloseUpsertSbePopup removes the dialog.
		    if (SbeEditState != null)
		    {
			    // SilverBc and the popup's edit state are cascaded again under their names so
			    // BEView inside the dialog receives them.
			    __builder.OpenComponent<CascadingValue<SilverBusinessController>>(40);
			    __builder.AddAttribute(41, "Name", "SilverBc");
			    __builder.AddAttribute(42, "Value", SilverBc);
			    __builder.AddAttribute(43, "ChildContent", (RenderFragment)(bcBuilder =>
			    {
				    bcBuilder.OpenComponent<CascadingValue<SbeEditState>>(44);
				    bcBuilder.AddAttribute(45, "Name", "SbeEditState");
				    bcBuilder.AddAttribute(46, "Value", SbeEditState);
				    bcBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(stateBuilder =>
				    {
					    stateBuilder.OpenComponent<SfDialog>(48);
					    stateBuilder.AddAttribute(49, "IsModal", true);
					    stateBuilder.AddAttribute(50, "ShowCloseIcon", true);
					    stateBuilder.AddAttribute(51, "CloseOnEscape", true);
					    stateBuilder.AddAttribute(52, "Width", "70%");
					    stateBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(dialogBuilder =>
					    {
						    dialogBuilder.OpenComponent<DialogEvents>(54);
						    // All three closing paths share CloseUpsertSbePopup, so every way of
						    // leaving the dialog releases the state and reloads the board.
						    dialogBuilder.AddAttribute(55, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, CloseUpsertSbePopup));
						    dialogBuilder.AddAttribute(56, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, CloseUpsertSbePopup));
						    dialogBuilder.CloseComponent();

						    dialogBuilder.OpenComponent<BEView>(57);
						    dialogBuilder.AddAttribute(58, "OnCompelete", EventCallback.Factory.Create<string>(this, CloseUpsertSbePopup));
						    dialogBuilder.CloseComponent();
					    }));
					    stateBuilder.CloseComponent();
				    }));
				    bcBuilder.CloseComponent();
			    }));
			    __builder.CloseComponent();
		    }
	    }

    }
}
