/*
 * Renders a card container as a flex element and renders each child control through a card view
 * component chosen by the child's runtime type. The element is an anchor when the container is an
 * ILinkControl and a div otherwise, and nothing at all is rendered unless both Container and the
 * cascaded SbeEditState's Sbe are set. A nested ICardContainer is rendered by another CardView, so
 * deep layouts build up by recursion. When the container is a BaseEditModel, OnParametersSet hooks
 * its change tracker to StateHasChanged so that edits re-render the card, and Dispose removes the
 * hook.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.Models.EditModel;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.CardViews;

/// <summary>
/// Takes its layout from the Container parameter and its entity data from the cascaded
/// SbeEditState; SilverBc is used only to find sub-controller configurations.
/// </summary>
public class CardView : SilverSolutionComponentBase, IDisposable
{
   /// <summary>
   /// Holds the tracker that StateHasChanged is currently attached to, so the handler can be
   /// removed later; it stays null until a BaseEditModel container is seen.
   /// </summary>
   private IChangeTracker tracker;

   protected override void BuildRenderTree( RenderTreeBuilder __builder )
   {
      // When either value is null the component renders empty output; Sbe is required because
      // BepCard children read their data from SbeEditState.Sbe.Data.
      if ( Container != null && SbeEditState.Sbe != null )
      {
         // The link branch handles fewer child types than the div branch: buttons, edit buttons,
         // sub-controller cards and linked lists inside a link container are not rendered.
         if ( Container is ILinkControl linkControl )
         {
            __builder.OpenElement( 0, "a" );
            // Builds the class list from the style; for example, with Wrap false and Direction "v"
            // it ends in "flex-nowrap" and "flex-column", while any other Direction adds an empty
            // string and leaves the default row layout of d-flex.
            __builder.AddAttribute( 1, "class", "d-flex\n         "
               + Container.Style.Class + "\n         "
               + Container.Style.Alignment + "\n         "
               + Container.Style.Justify + "\n         "
               + ( !Container.Style.Wrap ? "flex-nowrap" : "flex-wrap" ) + "\n         "
               + ( Container.Style.Direction == "v" ? "flex-column" : "" ) );
            __builder.AddAttribute( 2, "style", Container.Style.GetStyleString( true ) );
            __builder.AddAttribute( 3, "href", linkControl.Href );
            __builder.AddAttribute( 4, "target", linkControl.Target );
            // Descendants that declare a cascading bool parameter named AllowLink receive false
            // while they are inside this anchor.
            __builder.OpenComponent<CascadingValue<bool>>( 5 );
            __builder.AddComponentParameter( 6, "Value", false );
            __builder.AddComponentParameter( 7, "Name", "AllowLink" );
            __builder.AddComponentParameter( 8, "ChildContent", (RenderFragment)( __builder2 =>
            {
               if ( Container.Controls != null )
               {
                  foreach ( var control in Container.Controls )
                  {
                     // Cases are tried in order, so a control that matches several patterns is
                     // rendered by the first matching case; a control that matches none is
                     // skipped.
                     switch ( control )
                     {
                        case TabsContainer tabsContainer:
                           __builder2.OpenComponent<CardTabsView>( 9 );
                           __builder2.AddComponentParameter( 10, "TabsContainer", tabsContainer );
                           __builder2.CloseComponent();
                           break;

                        case SplitterContainer splitter:
                           __builder2.OpenComponent<CardSplitterView>( 11 );
                           __builder2.AddComponentParameter( 12, "Splitter", splitter );
                           __builder2.CloseComponent();
                           break;

                        // Nested containers recurse into CardView, which again needs a non-null
                        // Sbe to render anything.
                        case ICardContainer cardContainer:
                           __builder2.OpenComponent<CardView>( 13 );
                           __builder2.AddComponentParameter( 14, "Container", cardContainer );
                           __builder2.CloseComponent();
                           break;

                        case BepCard bepCard:
                           __builder2.OpenComponent<CardBepView>( 15 );
                           // The BEP value is looked up by the card's PropertyName on the current
                           // entity's data and passed together with the card definition.
                           __builder2.AddComponentParameter( 16, "Bep", SbeEditState.Sbe.Data.Property( bepCard.PropertyName ) );
                           __builder2.AddComponentParameter( 17, "BepCard", bepCard );
                           __builder2.CloseComponent();
                           break;

                        case PictureCard pictureCard:
                           __builder2.OpenComponent<CardPictureView>( 18 );
                           __builder2.AddComponentParameter( 19, "PictureCard", pictureCard );
                           __builder2.CloseComponent();
                           break;
                        case TextCard textCard:
                           __builder2.OpenComponent<CardTextView>( 20 );
                           __builder2.AddComponentParameter( 21, "TextCard", textCard );
                           __builder2.CloseComponent();
                           break;
                        case IconCard iconCard:
                           __builder2.OpenComponent<CardIconView>( 22 );
                           __builder2.AddComponentParameter( 23, "IconCard", iconCard );
                           __builder2.CloseComponent();
                           break;
                     }
                  }
               }
            } ) );
            __builder.CloseComponent();
            __builder.CloseElement();
         }
         else
         {
            // The div branch uses sequence numbers 24 to 52, separate from the link branch's 0 to
            // 23, because Blazor's diffing relies on each source position keeping a fixed sequence
            // number.
            __builder.OpenElement( 24, "div" );
            __builder.AddAttribute( 25, "class", "d-flex\n         "
               + Container.Style.Class + "\n         "
               + Container.Style.Alignment + "\n         "
               + Container.Style.Justify + "\n         "
               + ( !Container.Style.Wrap ? "flex-nowrap" : "flex-wrap" ) + "\n         "
               + ( Container.Style.Direction == "v" ? "flex-column" : "" ) );
            __builder.AddAttribute( 26, "style", Container.Style.GetStyleString( true ) );
            if ( Container.Controls != null )
            {
               foreach ( var control in Container.Controls )
               {
                  switch ( control )
                  {
                     case TabsContainer tabsContainer:
                        __builder.OpenComponent<CardTabsView>( 27 );
                        __builder.AddComponentParameter( 28, "TabsContainer", tabsContainer );
                        __builder.CloseComponent();
                        break;

                     case SplitterContainer splitter:
                        __builder.OpenComponent<CardSplitterView>( 29 );
                        __builder.AddComponentParameter( 30, "Splitter", splitter );
                        __builder.CloseComponent();
                        break;

                     case ICardContainer cardContainer:
                        __builder.OpenComponent<CardView>( 31 );
                        __builder.AddComponentParameter( 32, "Container", cardContainer );
                        __builder.CloseComponent();
                        break;

                     case BepCard bepCard:
                        __builder.OpenComponent<CardBepView>( 33 );
                        __builder.AddComponentParameter( 34, "Bep", SbeEditState.Sbe.Data.Property( bepCard.PropertyName ) );
                        __builder.AddComponentParameter( 35, "BepCard", bepCard );
                        __builder.CloseComponent();
                        break;

                     // Button and edit-button controls are rendered only in the div branch.
                     case CardButton button:
                        __builder.OpenComponent<CardButtonView>( 36 );
                        __builder.AddComponentParameter( 37, "CardButton", button );
                        __builder.CloseComponent();
                        break;
                     case CardEditButtons buttons:
                        __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons.BeViewActionButtons>( 38 );
                        __builder.AddComponentParameter( 39, "CardEditButtons", buttons );
                        // The action-button flag is driven by the card's ShowCopyActions setting.
                        __builder.AddComponentParameter( 40, "ShowActionButtons", buttons.ShowCopyActions );
                        __builder.AddComponentParameter( 41, "ShowMethodButtons", buttons.ShowMethods );
                        __builder.AddComponentParameter( 42, "ShowEditButtons", buttons.ShowEditButtons );
                        __builder.CloseComponent();
                        break;
                     case SubControllerCard subControllerCard:
                        __builder.OpenComponent<Silver.Blazor.Components.BusinessController.SubControllerPage>( 43 );
                        // Picks the first configured sub-controller whose BusinessController
                        // equals the card's SubControllerName; when none matches, null is passed
                        // as the parameter.
                        __builder.AddComponentParameter( 44, "BusinessSubController",
                           SilverBc.Configuration.SubControllers.FirstOrDefault( x => x.BusinessController == subControllerCard.SubControllerName ) );
                        __builder.CloseComponent();
                        break;

                     case PictureCard pictureCard:
                        __builder.OpenComponent<CardPictureView>( 45 );
                        __builder.AddComponentParameter( 46, "PictureCard", pictureCard );
                        __builder.CloseComponent();
                        break;
                     case TextCard textCard:
                        __builder.OpenComponent<CardTextView>( 47 );
                        __builder.AddComponentParameter( 48, "TextCard", textCard );
                        __builder.CloseComponent();
                        break;
                     case IconCard iconCard:
                        __builder.OpenComponent<CardIconView>( 49 );
                        __builder.AddComponentParameter( 50, "IconCard", iconCard );
                        __builder.CloseComponent();
                        break;
                     case LinkedListCard linkedListCard:
                        __builder.OpenComponent<CardLinkedListView>( 51 );
                        __builder.AddComponentParameter( 52, "LinkedListCard", linkedListCard );
                        __builder.CloseComponent();
                        break;
                  }
               }
            }
            __builder.CloseElement();
         }
      }
   }

   /// <summary>
   /// Bound by the cascade name "SbeEditState", so an ancestor must supply a value under exactly
   /// this name.
   /// </summary>
   [CascadingParameter ( Name = "SbeEditState" )]
   public SbeEditState SbeEditState { get; set; }

   /// <summary>
   /// Removes the handler so that the tracker no longer calls StateHasChanged on this component
   /// after it leaves the render tree.
   /// </summary>
   void IDisposable.Dispose()
   {
      if ( tracker != null )
      {
         tracker.Changed -= StateHasChanged;
      }
   }

   /// <summary>
   /// Runs each time parameters are set, so the old handler is removed first; otherwise a second
   /// call with the same container would attach StateHasChanged twice, and a replaced container's
   /// tracker would keep triggering renders.
   /// </summary>
   protected override void OnParametersSet()
   {
      if ( tracker != null )
      {
         tracker.Changed -= StateHasChanged;
      }

      // If the new container is not a BaseEditModel, tracker still refers to the old, already
      // detached tracker; removing it again in Dispose is a no-op for a C# event.
      if ( Container != null )
      {

         if ( Container is BaseEditModel model )
         {
            tracker = model.ChangeTracker;
            tracker.Changed += StateHasChanged;
         }

      }
   }

   /// <summary>
   /// Supplies the layout: its Style drives the element's classes and inline style, and its
   /// Controls list drives the children.
   /// </summary>
   [Parameter]
   public ICardContainer Container { get; set; }


   /// <summary>
   /// Bound by the cascade name "SilverBc"; its Configuration.SubControllers list is searched for
   /// SubControllerCard children.
   /// </summary>
   [CascadingParameter ( Name = "SilverBc" )]
   public SilverBusinessController SilverBc { get; set; }

   [Inject]
   IControllerService controllerService { get; set; } = null;
}
