/*
 * Shows a picture on a card: either an image stored in a property of the edited entity, or the
 * card's Source when no property is named. Setting parameters loads the image bytes and subscribes
 * to the shared priority state, whose changes trigger a re-render. IsVisible applies the
 * property's UI rules and the current priority filter. Dispose removes the subscription.
 */
using Microsoft.AspNetCore.Components;
using Silver.Models.Event;
using Silver.Models.Template;
using Silver.Models.ViewModels;
using System.Linq.Expressions;

namespace Silver.Blazor.Components.CardViews
{
    public class CardPictureView : SilverSolutionComponentBase, IDisposable
    {
        [CascadingParameter(Name = "SbeEditState")]
        public ExtendedServices.SbeEditState SbeEditState { get; set; }
        [CascadingParameter(Name = "PeriorityState")]
        public BeViewPeriorityState PeriorityState { get; set; }
        [Parameter]
        public PictureCard PictureCard { get; set; }
        public bool EditMode { get; set; }

        /// <summary>
        /// Raw image data. It is set only when the named property exists, has a value and is mapped
        /// as oledbimage.
        /// </summary>
        private byte[] Bytes;
        /// <summary>
        /// A missing property, HideFromUI, or a false ShowOnAddNew or ShowOnUpdate for the current
        /// edit mode hides the picture first. Example: UiPriority 3 is hidden while Periority is 2
        /// and shown once Periority reaches 3. In RequiredOnly mode priority is ignored and only
        /// required properties show.
        /// </summary>
        public bool IsVisible()
        {
            var property = SbeEditState.Sbe.Data.Property(PictureCard.PropertyName);

            if (property == null)
                return false;
            else if (property.HideFromUI)
                return false;
            else if (SbeEditState.Sbe.Data.EditMode == Silver.BusinessEntities.EditModes.AddNew && property.ShowOnAddNew == false)
                return false;
            else if (SbeEditState.Sbe.Data.EditMode == Silver.BusinessEntities.EditModes.Update && property.ShowOnUpdate == false)
                return false;

            if (PeriorityState.RequiredOnly)
            {
                if (property.Required == false)
                    return false;
            }
            else
            {
                if (property.Mapping.UiPriority > PeriorityState.Periority)
                    return false;
            }

            return true;
        }

        protected override void OnParametersSet()
        {
            // Without a cascaded priority state, a default instance is used, so IsVisible and
            // Dispose always have one to read.
            if (PeriorityState == null)
                PeriorityState = new BeViewPeriorityState();

            // A priority change re-renders the card so that IsVisible is evaluated again. The
            // handler is added once and removed on dispose.
            PeriorityState.PeriorityChanged -= new Action(this.StateHasChanged);
            // Delegates compare by target and method, so the removal matches a handler added on an
            // earlier call even though a new Action is created each time.
            PeriorityState.PeriorityChanged += new Action(this.StateHasChanged);

            if (PictureCard.PropertyName != null && SbeEditState.Sbe.Data.Properties.Any(x => x.Mapping.PropertyName == PictureCard.PropertyName))
            {
                var property = SbeEditState.Sbe.Data.Property(PictureCard.PropertyName);

                if (property.Value != null)
                    if (property.MappingDataType == "oledbimage")
                        Bytes = (byte[])property.Value;
            }
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // IsVisible is reached here only when Bytes is set, which implies PropertyName is not
            // null.
            if(Bytes != null && IsVisible())
            {
                __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.ThumbnailImage>(0);
                __builder.AddComponentParameter(1, "Bytes", Bytes);
                __builder.AddComponentParameter(2, "PictureCard", PictureCard);
                __builder.AddComponentParameter(3, "Href", PictureCard.Source);
                __builder.CloseComponent();
            }
            else if (string.IsNullOrEmpty(PictureCard.PropertyName) || IsVisible())
            {
                __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.ThumbnailImage>(4);
                __builder.AddComponentParameter(5, "Bytes", Bytes);
                __builder.AddComponentParameter(6, "PictureCard", PictureCard);
                __builder.AddComponentParameter(7, "Href", PictureCard.Source);
                __builder.CloseComponent();
            }
        }

        public void Dispose()
        {
            PeriorityState.PeriorityChanged -= new Action(this.StateHasChanged);
        }
    }
}
