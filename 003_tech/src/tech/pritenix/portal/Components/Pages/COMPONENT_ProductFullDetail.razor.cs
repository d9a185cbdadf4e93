/*
 * Renders the full detail view of one product, or of a package of component products, as a
 * hand-built Blazor render tree. It does not use Razor markup. BuildRenderTree emits a root div
 * and then, depending on the parameters, a hero with identity and price, basic facts, package
 * contents, documents, and usage sections, followed by an inline style block. Most private
 * properties are computed from Item on every render, so Item must be assigned before the first
 * render. The parent owns two kinds of interaction: DocumentRequested receives clicked files, and
 * supplying both ExpandedUsageGroups and UsageGroupToggled gives it control of which usage groups
 * are open; otherwise those groups open and close natively in the browser.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PRITENIX.DATA;
using System.Globalization;

namespace tech.pritenix.portal.Components.Pages
{
    /// <summary>
    /// Builds its markup in code. The helpers use separate sequence-number ranges (hero 10–69,
    /// basic information 100–121, package contents 200–241, documents 300–307, usage 400–411). New
    /// frames added to a method must take unused numbers inside that method's range. RenderFragment
    /// lambdas start again at 0 because each one is its own frame region.
    /// </summary>
    public class COMPONENT_ProductFullDetail : ComponentBase
    {
        /// <summary>
        /// Required product or package record. The computed properties dereference it without null
        /// checks, so rendering while it is still null throws.
        /// </summary>
        [Parameter, EditorRequired]
        public ProductItem Item { get; set; } = null!;

        /// <summary>
        /// Only lets HasActionPrice show the customer price as an action price. When false, the
        /// hero shows the list price even if MojeCena differs.
        /// </summary>
        [Parameter]
        public bool ShowActionPrices { get; set; }

        /// <summary>
        /// Asks for package mode. Package mode takes effect only when Item also has at least one
        /// component (see IsPackageDetail).
        /// </summary>
        [Parameter]
        public bool ShowPackageComponents { get; set; }

        /// <summary>
        /// Decides whether the top-level details sections start closed. It is also the fallback for
        /// nested panels when CollapseNestedPanelsByDefault is null.
        /// </summary>
        [Parameter]
        public bool CollapseSectionsByDefault { get; set; }

        /// <summary>
        /// Tri-state: null inherits CollapseSectionsByDefault, and true or false overrides it for
        /// the product panels and component cards inside sections.
        /// </summary>
        [Parameter]
        public bool? CollapseNestedPanelsByDefault { get; set; }

        /// <summary>
        /// Package-oriented desktop layout. It changes the hero, moves the note to the top, and
        /// replaces the separate basic and usage sections with per-component cards, but only when
        /// IsPackageDetail is also true.
        /// </summary>
        [Parameter]
        public bool DesktopPackageLayout { get; set; }

        /// <summary>
        /// Product-oriented desktop layout. It affects the hero only for a non-package item, and it
        /// makes crop groups in the usage section start collapsed.
        /// </summary>
        [Parameter]
        public bool DesktopProductLayout { get; set; }

        /// <summary>
        /// Parent-owned set of usage groups that should be open. Membership is tested with the
        /// set's own comparer against the OznaceniItem instances in Item, so the set must hold
        /// those same items or ones equal to them under that comparer.
        /// </summary>
        [Parameter]
        public IReadOnlySet<OznaceniItem>? ExpandedUsageGroups { get; set; }

        /// <summary>
        /// Raised when a crop heading is clicked in controlled mode. The parent is expected to
        /// change ExpandedUsageGroups and re-render this component. Without a delegate, controlled
        /// mode is off even if the set is supplied.
        /// </summary>
        [Parameter]
        public EventCallback<OznaceniItem> UsageGroupToggled { get; set; }

        /// <summary>
        /// Receives the FileItem behind a clicked document or image button. If no handler is bound,
        /// clicks do nothing.
        /// </summary>
        [Parameter]
        public EventCallback<FileItem> DocumentRequested { get; set; }

        /// <summary>
        /// True for either desktop layout. It drives only the shared "--desktop" CSS modifier
        /// class.
        /// </summary>
        private bool ModernDesktopLayout => DesktopPackageLayout || DesktopProductLayout;

        /// <summary>
        /// Package mode needs both the flag and a non-empty component list. For example,
        /// ShowPackageComponents = true with KomponentaItems null or empty renders Item as an
        /// ordinary single product.
        /// </summary>
        private bool IsPackageDetail => ShowPackageComponents && (Item.KomponentaItems?.Any() ?? false);

        /// <summary>
        /// The products whose panels are listed: the components in package mode, otherwise a
        /// one-element sequence with Item itself.
        /// </summary>
        private IEnumerable<ProductItem> DetailProducts => IsPackageDetail
            ? Item.KomponentaItems!
            : new[] { Item };

        /// <summary>
        /// Example: CollapseNestedPanelsByDefault = null and CollapseSectionsByDefault = true gives
        /// true, so nested panels start closed. An explicit false keeps them open even inside
        /// collapsed sections.
        /// </summary>
        private bool CollapseNestedPanels => CollapseNestedPanelsByDefault ?? CollapseSectionsByDefault;

        /// <summary>
        /// Fallback chain for the package heading: the trimmed BalicekDisplayText, then the trimmed
        /// Pripravek, then a fixed label. Whitespace-only values count as missing.
        /// </summary>
        private string PackageTitle => string.IsNullOrWhiteSpace(Item.BalicekDisplayText)
            ? string.IsNullOrWhiteSpace(Item.Pripravek) ? "Balíček" : Item.Pripravek!.Trim()
            : Item.BalicekDisplayText!.Trim();

        /// <summary>
        /// Heading for the single-product desktop hero. Whitespace-only Pripravek falls back to a
        /// fixed label.
        /// </summary>
        private string ProductTitle => string.IsNullOrWhiteSpace(Item.Pripravek)
            ? "Přípravek"
            : Item.Pripravek!.Trim();

        /// <summary>
        /// Component count with the noun form chosen by CountLabel. A null list counts as 0, which
        /// takes the "many" form.
        /// </summary>
        private string ComponentCountLabel
            => CountLabel(Item.KomponentaItems?.Count ?? 0, "přípravek", "přípravky", "přípravků");

        /// <summary>
        /// A package always gets a usage section, even when no component has usage records, because
        /// each component panel shows its own empty-state message. A single product needs at least
        /// one OznaceniItem.
        /// </summary>
        private bool HasUsageSection => IsPackageDetail || (Item.OznaceniItems?.Any() ?? false);

        /// <summary>
        /// The unit the displayed prices are expressed in, resolved with the fallback order in
        /// SelectedUnitFor.
        /// </summary>
        private string SelectedUnit => SelectedUnitFor(Item);

        /// <summary>
        /// Example: Cena = 100 and MojeCena = 80 gives an action price. MojeCena = 0 or MojeCena =
        /// 100 does not. A MojeCena above Cena also passes this test and is shown as the action
        /// price.
        /// </summary>
        private bool HasActionPrice => ShowActionPrices && Item.MojeCena > 0m && Item.MojeCena != Item.Cena;

        /// <summary>
        /// List price converted into the selected unit. It is shown struck through only when
        /// HasActionPrice is true.
        /// </summary>
        private decimal BasePriceSelected => PriceInSelected(Item.Cena);

        /// <summary>
        /// The price actually charged: MojeCena when the action price applies, otherwise Cena,
        /// converted to the selected unit.
        /// </summary>
        private decimal EffectivePriceSelected => PriceInSelected(HasActionPrice ? Item.MojeCena : Item.Cena);

        /// <summary>
        /// A zero or negative converted price makes the hero show the price-on-request text instead
        /// of an amount.
        /// </summary>
        private bool HasPrice => EffectivePriceSelected > 0m;

        /// <summary>
        /// Emits sections in a fixed visual order: hero, optional desktop note, basic information,
        /// package contents, documents, usage. The checks on DesktopPackageLayout and
        /// IsPackageDetail make sure the note, facts and usage of a package appear only once,
        /// either in the separate sections or inside the component cards, never in both.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A false condition interpolates null as an empty string, which leaves harmless extra
            // spaces in the class list.
            builder.AddAttribute(1, "class",
                $"product-full-detail {(ModernDesktopLayout ? "product-full-detail--desktop" : null)} {(DesktopProductLayout ? "product-full-detail--desktop-product" : null)}");

            RenderHero(builder);

            // In desktop package layout the basic-information section, which normally holds the
            // package note, is skipped, so the note is raised to the top here instead.
            if (DesktopPackageLayout && IsPackageDetail && !string.IsNullOrWhiteSpace(Item.Poznamka1))
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "product-full-detail__note product-full-detail__desktop-note");
                builder.AddMarkupContent(4, "<i class=\"fas fa-exclamation-triangle\" aria-hidden=\"true\"></i>\n");
                builder.OpenElement(5, "span");
                builder.AddContent(6, Item.Poznamka1);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Skipped only for a package in desktop package layout, where each component card
            // already lists its facts.
            if (!DesktopPackageLayout || !IsPackageDetail)
                RenderBasicInformation(builder);

            if (IsPackageDetail)
                RenderPackageComponents(builder);

            // Documents appear only if at least one PDF or image exists. A null list counts as
            // empty.
            if ((Item.pdf?.Any() ?? false) || (Item.images?.Any() ?? false))
                RenderDocuments(builder);

            // Mirrors the basic-information rule: desktop package cards embed their own usage, so
            // the shared usage section would be a duplicate.
            if (HasUsageSection && (!DesktopPackageLayout || !IsPackageDetail))
                RenderUsageSection(builder);

            builder.CloseElement();
            // The style block is added after the root div is closed, so it is a sibling of the
            // root rather than a child. It is emitted again on every render of every instance.
            builder.AddMarkupContent(7, DetailStyles);
        }

        /// <summary>
        /// Builds the two-column hero: an identity column, chosen from three variants by layout and
        /// package mode, and a price column shared by all variants.
        /// </summary>
        private void RenderHero(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "section");
            builder.AddAttribute(11, "class", "product-full-detail__hero");
            builder.OpenElement(12, "div");

            // Desktop package identity: icon, package title, component count, public catalog
            // number and package number. The catalog and number chips appear only when they have a
            // value.
            if (DesktopPackageLayout && IsPackageDetail)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "product-full-detail__desktop-identity");
                builder.AddMarkupContent(15, "<span class=\"product-full-detail__desktop-icon\" aria-hidden=\"true\"><i class=\"fas fa-box-open\"></i></span>\n");
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "product-full-detail__desktop-copy");
                builder.AddMarkupContent(18, "<small>Detail balíčku</small>\n");
                builder.OpenElement(19, "h2");
                builder.AddContent(20, PackageTitle);
                builder.CloseElement();
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "class", "product-full-detail__desktop-meta");
                builder.OpenElement(23, "span");
                builder.AddMarkupContent(24, "<i class=\"fas fa-flask\" aria-hidden=\"true\"></i> ");
                builder.AddContent(25, ComponentCountLabel);
                builder.CloseElement();
                // PublicCatalog hides blank catalog numbers and those starting with "Row", so the
                // chip appears only for a catalog number meant to be shown.
                if (!string.IsNullOrWhiteSpace(PublicCatalog(Item)))
                {
                    builder.OpenElement(26, "span");
                    builder.AddMarkupContent(27, "<i class=\"fas fa-barcode\" aria-hidden=\"true\"></i> Katalog ");
                    builder.AddContent(28, PublicCatalog(Item));
                    builder.CloseElement();
                }
                if (!string.IsNullOrWhiteSpace(Item.CisloBalicku))
                {
                    builder.OpenElement(29, "span");
                    builder.AddMarkupContent(30, "<i class=\"fas fa-hashtag\" aria-hidden=\"true\"></i> Balíček ");
                    builder.AddContent(31, Item.CisloBalicku);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (DesktopProductLayout && !IsPackageDetail)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "product-full-detail__desktop-identity");
                builder.AddMarkupContent(34, "<span class=\"product-full-detail__desktop-icon\" aria-hidden=\"true\"><i class=\"fas fa-flask\"></i></span>\n");
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, "class", "product-full-detail__desktop-copy");
                builder.AddMarkupContent(37, "<small>Detail přípravku</small>\n");
                builder.OpenElement(38, "h2");
                builder.AddContent(39, ProductTitle);
                builder.CloseElement();
                builder.OpenElement(40, "span");
                builder.AddAttribute(41, "class", "product-full-detail__desktop-meta");
                if (!string.IsNullOrWhiteSpace(Item.FormaName))
                {
                    builder.OpenElement(42, "span");
                    builder.AddMarkupContent(43, "<i class=\"fas fa-vial\" aria-hidden=\"true\"></i> ");
                    builder.AddContent(44, Item.FormaName);
                    builder.CloseElement();
                }
                if (!string.IsNullOrWhiteSpace(PublicCatalog(Item)))
                {
                    builder.OpenElement(45, "span");
                    builder.AddMarkupContent(46, "<i class=\"fas fa-barcode\" aria-hidden=\"true\"></i> Katalog ");
                    builder.AddContent(47, PublicCatalog(Item));
                    builder.CloseElement();
                }
                if (!string.IsNullOrWhiteSpace(Item.Baleni))
                {
                    builder.OpenElement(48, "span");
                    builder.AddMarkupContent(49, "<i class=\"fas fa-box\" aria-hidden=\"true\"></i> ");
                    builder.AddContent(50, Item.Baleni);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Default or mobile variant: a badge row and the packaging line. The catalog badge
                // is left out for packages, but Baleni still shows for them.
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "product-full-detail__badges");
                string? catalog = PublicCatalog(Item);
                if (!IsPackageDetail && !string.IsNullOrWhiteSpace(catalog))
                {
                    builder.OpenElement(53, "span");
                    builder.AddAttribute(54, "class", "product-full-detail__catalog");
                    builder.AddContent(55, $"Kat. {catalog}");
                    builder.CloseElement();
                }
                builder.CloseElement();
                if (!string.IsNullOrWhiteSpace(Item.Baleni))
                {
                    builder.OpenElement(56, "p");
                    builder.AddAttribute(57, "class", "product-full-detail__pack");
                    builder.AddContent(58, Item.Baleni);
                    builder.CloseElement();
                }
            }
            // Closes the identity column opened before the branch; every branch leaves its own
            // elements balanced.
            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "product-full-detail__price");
            // The amounts come from the Item-level price properties, so in package mode this is
            // the package's own price, not a sum of CenaKomponenty values.
            if (HasPrice)
            {
                if (HasActionPrice)
                {
                    // The struck-through list price is rendered only next to an action price.
                    builder.OpenElement(62, "del");
                    builder.AddContent(63, FormatCurrency(BasePriceSelected));
                    builder.CloseElement();
                }
                builder.OpenElement(64, "strong");
                // Blazor leaves out an attribute whose value is null, so a regular price gets no
                // class attribute at all.
                builder.AddAttribute(65, "class", HasActionPrice ? "is-action" : null);
                builder.AddContent(66, FormatCurrency(EffectivePriceSelected));
                builder.CloseElement();
                builder.OpenElement(67, "span");
                // The unit suffix uses SelectedUnit as is; if no unit resolves, the label ends
                // after the preposition.
                builder.AddContent(68, $"za {SelectedUnit}");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(69, "<strong>Cena na dotaz</strong>");
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderBasicInformation(RenderTreeBuilder builder)
        {
            // Blazor writes a boolean attribute as present when true and omits it when false, so
            // open = !CollapseSectionsByDefault sets the initial expanded state of the native
            // details element.
            builder.OpenElement(100, "details");
            builder.AddAttribute(101, "class", "product-full-detail__section");
            builder.AddAttribute(102, "open", !CollapseSectionsByDefault);
            builder.AddMarkupContent(103, "<summary><i class=\"fas fa-info-circle\" aria-hidden=\"true\"></i> Základní informace</summary>");

            // A package shows its own identifying facts and note, then one collapsible panel per
            // component. A single product shows just its fact list.
            if (IsPackageDetail)
            {
                string? packageName = Item.BalicekDisplayText?.Trim();
                string? catalog = PublicCatalog(Item);
                string? packageNumber = Item.CisloBalicku?.Trim();

                // The package fact list is rendered only if at least one of the three trimmed
                // values is non-blank, so an empty list with a border never appears.
                if (!string.IsNullOrWhiteSpace(packageName) || !string.IsNullOrWhiteSpace(catalog) || !string.IsNullOrWhiteSpace(packageNumber))
                {
                    builder.OpenElement(104, "dl");
                    builder.AddAttribute(105, "class", "product-full-detail__facts product-full-detail__package-facts");
                    if (!string.IsNullOrWhiteSpace(packageName))
                        builder.AddContent(106, FactRow("Balíček", packageName));
                    if (!string.IsNullOrWhiteSpace(catalog))
                        builder.AddContent(107, FactRow("Katalogové číslo balíčku", catalog));
                    if (!string.IsNullOrWhiteSpace(packageNumber))
                        builder.AddContent(108, FactRow("Číslo balíčku", packageNumber));
                    builder.CloseElement();
                }

                // The package-level note is shown under the package facts, separately from each
                // component's own Poznamka1 note.
                if (!string.IsNullOrWhiteSpace(Item.Poznamka1))
                {
                    builder.OpenElement(109, "div");
                    builder.AddAttribute(110, "class", "product-full-detail__note product-full-detail__package-note");
                    builder.AddMarkupContent(111, "<i class=\"fas fa-exclamation-triangle\" aria-hidden=\"true\"></i>\n");
                    builder.OpenElement(112, "span");
                    builder.AddContent(113, Item.Poznamka1);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "product-full-detail__product-groups");
                // One-based index, shared by the badge and by the fallback name in ProductSummary.
                int index = 0;
                foreach (ProductItem product in DetailProducts)
                {
                    index++;
                    builder.OpenElement(116, "details");
                    builder.AddAttribute(117, "class", "product-full-detail__product-panel");
                    builder.AddAttribute(118, "open", !CollapseNestedPanels);
                    // Keys the panel by the component instance so Blazor keeps each panel's DOM,
                    // including its native open state, with the same component when the list
                    // changes between renders. Blazor throws if two siblings have the same key, so
                    // the same component object must not appear twice in the list.
                    builder.SetKey(product);
                    builder.AddContent(119, ProductSummary(product, index));
                    // Inside a package the catalog number is hidden and the component's price
                    // within the package is shown; summary facts and the empty-state message stay
                    // on.
                    builder.AddContent(120, ProductFacts(product, false, true));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                // A standalone product shows its public catalog number, and there is no package
                // price to show.
                builder.AddContent(121, ProductFacts(Item, true, false));
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Called only when IsPackageDetail is true, which guarantees that KomponentaItems is
        /// non-null and non-empty for the null-forgiving enumeration below.
        /// </summary>
        private void RenderPackageComponents(RenderTreeBuilder builder)
        {
            builder.OpenElement(200, "details");
            builder.AddAttribute(201, "class", "product-full-detail__section");
            builder.AddAttribute(202, "open", !CollapseSectionsByDefault);
            builder.OpenElement(203, "summary");
            builder.AddAttribute(204, "class", "product-full-detail__section-summary--count");
            builder.AddMarkupContent(205, "<i class=\"fas fa-box-open\" aria-hidden=\"true\"></i>\n<span>Obsah balíčku</span>\n");
            builder.OpenElement(206, "span");
            builder.AddAttribute(207, "class", "product-full-detail__section-count");
            builder.AddContent(208, ComponentCountLabel);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "class", "product-full-detail__cards");
            int index = 0;
            foreach (ProductItem component in Item.KomponentaItems!)
            {
                index++;
                builder.OpenElement(211, "details");
                builder.AddAttribute(212, "class", "product-full-detail__mini-card product-full-detail__mini-card--component");
                builder.AddAttribute(213, "open", !CollapseNestedPanels);
                builder.SetKey(component);

                builder.OpenElement(214, "summary");
                builder.AddAttribute(215, "class", "product-full-detail__component-summary");
                // The index badge is shown only in desktop layout; the mobile card relies on the
                // numbered text label instead.
                if (DesktopPackageLayout)
                {
                    builder.OpenElement(216, "span");
                    builder.AddAttribute(217, "class", "product-full-detail__product-index");
                    builder.AddAttribute(218, "aria-hidden", "true");
                    builder.AddContent(219, index);
                    builder.CloseElement();
                }
                builder.OpenElement(220, "span");
                builder.AddAttribute(221, "class", "product-full-detail__component-heading");
                builder.OpenElement(222, "span");
                builder.AddAttribute(223, "class", "product-full-detail__component-label");
                builder.AddContent(224, $"Přípravek {index}");
                builder.CloseElement();
                builder.OpenElement(225, "strong");
                builder.AddContent(226, ProductName(component, index));
                builder.CloseElement();
                if (!string.IsNullOrWhiteSpace(component.Baleni))
                {
                    builder.OpenElement(227, "small");
                    builder.AddContent(228, component.Baleni);
                    builder.CloseElement();
                }
                builder.CloseElement();
                if (DesktopPackageLayout && !string.IsNullOrWhiteSpace(component.BiologickaFunkcePlnyText))
                {
                    builder.OpenElement(229, "span");
                    builder.AddAttribute(230, "class", "product-full-detail__component-function");
                    builder.AddAttribute(231, "title", component.BiologickaFunkcePlnyText);
                    builder.AddContent(232, component.BiologickaFunkcePlnyText);
                    builder.CloseElement();
                }
                // CenaKomponenty is displayed as is, not converted through PriceInSelected, and is
                // hidden when zero or negative.
                decimal componentPrice = component.CenaKomponenty;
                if (componentPrice > 0m)
                {
                    builder.OpenElement(233, "span");
                    builder.AddAttribute(234, "class", "product-full-detail__component-price");
                    builder.AddContent(235, FormatCurrency(componentPrice));
                    builder.CloseElement();
                }
                builder.CloseElement();

                // The price is already in the summary, so it is not repeated. On desktop, summary
                // facts are turned off because packaging and function are already in the heading,
                // which also suppresses the empty-state message.
                builder.AddContent(236, ProductFacts(component, false, false, !DesktopPackageLayout));

                // On desktop each component card carries its own usage block, which stands in for
                // the shared usage section skipped in BuildRenderTree.
                if (DesktopPackageLayout)
                {
                    builder.OpenElement(237, "section");
                    builder.AddAttribute(238, "class", "product-full-detail__desktop-component-usage");
                    builder.AddAttribute(239, "aria-label", "Použití a bezpečnost – " + ProductName(component, index));
                    builder.AddMarkupContent(240,
                        "<header><span aria-hidden=\"true\"><i class=\"fas fa-seedling\"></i></span>\n" +
                        "<span><strong>Použití a bezpečnost</strong>\n" +
                        "<small>Dávkování, ochranné lhůty a regulační omezení podle plodiny</small></span></header>\n");
                    // Passing true makes this component's crop groups start closed in uncontrolled
                    // mode. In controlled mode ExpandedUsageGroups decides instead.
                    builder.AddContent(241, ProductUsage(component, true));
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Lists PDF labels first, then images, as buttons that hand the file to DocumentRequested.
        /// Null lists are treated as empty.
        /// </summary>
        private void RenderDocuments(RenderTreeBuilder builder)
        {
            builder.OpenElement(300, "details");
            builder.AddAttribute(301, "class", "product-full-detail__section");
            builder.AddAttribute(302, "open", !CollapseSectionsByDefault);
            builder.AddMarkupContent(303, "<summary><i class=\"fas fa-paperclip\" aria-hidden=\"true\"></i> Dokumenty a obrázky</summary>\n");
            builder.OpenElement(304, "div");
            builder.AddAttribute(305, "class", "product-full-detail__documents");
            // The repeated sequence numbers inside these loops are how Blazor expects looped
            // content to be written. The buttons are not keyed, so they are matched by position.
            foreach (FileItem document in Item.pdf ?? Enumerable.Empty<FileItem>())
                builder.AddContent(306, DocumentButton(document, "fa-file-pdf", "Etiketa"));
            foreach (FileItem image in Item.images ?? Enumerable.Empty<FileItem>())
                builder.AddContent(307, DocumentButton(image, "fa-image", "Obrázek"));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared usage section. For a package it nests one panel per component. For a single
        /// product it renders the crop groups directly.
        /// </summary>
        private void RenderUsageSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(400, "details");
            builder.AddAttribute(401, "class", "product-full-detail__section");
            builder.AddAttribute(402, "open", !CollapseSectionsByDefault);
            builder.AddMarkupContent(403, "<summary><i class=\"fas fa-seedling\" aria-hidden=\"true\"></i> Použití, dávkování a bezpečnost</summary>");

            if (IsPackageDetail)
            {
                builder.OpenElement(404, "div");
                builder.AddAttribute(405, "class", "product-full-detail__product-groups product-full-detail__product-groups--uses");
                int index = 0;
                foreach (ProductItem product in DetailProducts)
                {
                    index++;
                    builder.OpenElement(406, "details");
                    builder.AddAttribute(407, "class", "product-full-detail__product-panel");
                    builder.AddAttribute(408, "open", !CollapseNestedPanels);
                    builder.SetKey(product);
                    // Passes DesktopPackageLayout as showFunction. This branch is skipped in that
                    // layout, so here the value is false in practice.
                    builder.AddContent(409, ProductSummary(product, index, DesktopPackageLayout));
                    // Component crop groups follow CollapseSectionsByDefault, so they start closed
                    // when the top-level sections do.
                    builder.AddContent(410, ProductUsage(product, CollapseSectionsByDefault));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                // Desktop single-product layout starts crop groups closed even when the sections
                // are open.
                builder.AddContent(411, ProductUsage(Item, DesktopProductLayout || CollapseSectionsByDefault));
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The fragment captures one document. The callback is created with this component as
        /// receiver, so after the asynchronous handler completes, Blazor re-renders this component.
        /// </summary>
        private RenderFragment DocumentButton(FileItem document, string iconClass, string title)
            => builder =>
            {
                builder.OpenElement(0, "button");
                builder.AddAttribute(1, "type", "button");
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocument(document)));
                builder.AddMarkupContent(3, $"<i class=\"fas {iconClass}\" aria-hidden=\"true\"></i>\n");
                builder.OpenElement(4, "span");
                builder.OpenElement(5, "strong");
                builder.AddContent(6, title);
                builder.CloseElement();
                builder.OpenElement(7, "small");
                builder.AddContent(8, DocumentName(document));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(9, "\n<i class=\"fas fa-external-link-alt\" aria-hidden=\"true\"></i>");
                builder.CloseElement();
            };

        /// <summary>
        /// One label and value row for a definition list. A null value gives an empty dd, so
        /// callers test for blank values first.
        /// </summary>
        private static RenderFragment FactRow(string label, string? value)
            => builder =>
            {
                builder.OpenElement(0, "div");
                builder.OpenElement(1, "dt");
                builder.AddContent(2, label);
                builder.CloseElement();
                builder.OpenElement(3, "dd");
                builder.AddContent(4, value);
                builder.CloseElement();
                builder.CloseElement();
            };

        /// <summary>
        /// Delegates conversion to C.PricePerSelectedEx with the item's base unit (empty when
        /// null), the resolved selected unit and PackToBase. Every displayed hero price goes
        /// through it.
        /// </summary>
        private decimal PriceInSelected(decimal pricePerBase)
            => C.PricePerSelectedEx(pricePerBase, Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, Item.PackToBase);

        /// <summary>
        /// Does nothing when the parent has not bound DocumentRequested, which avoids invoking an
        /// empty callback.
        /// </summary>
        private async Task OpenDocument(FileItem document)
        {
            if (DocumentRequested.HasDelegate)
                await DocumentRequested.InvokeAsync(document);
        }

        /// <summary>
        /// Prefers the uploaded file's name and falls back to FullFileName when OriginalName is
        /// blank.
        /// </summary>
        private static string DocumentName(FileItem document)
            => string.IsNullOrWhiteSpace(document.OriginalName)
                ? document.FullFileName
                : document.OriginalName;

        /// <summary>
        /// Crop group heading: the indication's crop text as is, then the product name, then a
        /// fixed word. Only the blank test applies here; NormalizeCrop is not applied.
        /// </summary>
        private static string CropName(ProductItem product, OznaceniItem indication)
            => string.IsNullOrWhiteSpace(indication.MDB_OZNACENI_PLODINA)
                ? product.Pripravek ?? "Použití"
                : indication.MDB_OZNACENI_PLODINA!;

        /// <summary>
        /// Example: a component with blank Pripravek at index 2 is titled "Přípravek 2". The
        /// numbering stays consistent with the label shown next to it.
        /// </summary>
        private static string ProductName(ProductItem product, int index)
            => string.IsNullOrWhiteSpace(product.Pripravek) ? $"Přípravek {index}" : product.Pripravek!;

        /// <summary>
        /// Examples: " K-100 " gives "K-100", "Row12" and "row-7" give null, and "Row" (length 3)
        /// is returned because the length check must pass before the prefix test.
        /// </summary>
        private static string? PublicCatalog(ProductItem product)
        {
            string? catalog = product.Katalog?.Trim();
            if (string.IsNullOrWhiteSpace(catalog))
                return null;

            return catalog.Length > 3 && catalog.StartsWith("Row", StringComparison.OrdinalIgnoreCase) ? null : catalog;
        }

        /// <summary>
        /// Takes the first of selected, default and base unit that is non-null after trimming. A
        /// whitespace-only SELECTED_Jednotka trims to "" and still wins, so it blocks the fallbacks
        /// and gives an empty unit.
        /// </summary>
        private static string SelectedUnitFor(ProductItem product)
            => product.SELECTED_Jednotka?.Trim() ?? product.VYCHOZI_Jednotka?.Trim() ?? product.ZAKLADNI_Jednotka?.Trim() ?? string.Empty;

        /// <summary>
        /// Mirrors, condition by condition, the rows ProductFacts can write, including the note.
        /// Any change to one must be made in the other, or an empty list is rendered or the
        /// empty-state message appears beside real facts.
        /// </summary>
        private static bool HasProductFacts(
            ProductItem product,
            bool showCatalog,
            bool showPackagePrice,
            bool showSummaryFacts)
            => !string.IsNullOrWhiteSpace(product.FormaName)
               || (showSummaryFacts && !string.IsNullOrWhiteSpace(product.Baleni))
               || (showSummaryFacts && !string.IsNullOrWhiteSpace(product.BiologickaFunkcePlnyText))
               || !string.IsNullOrWhiteSpace(product.UcinnaLatkaPlnyText)
               || !string.IsNullOrWhiteSpace(product.VyrobceItem?.Name)
               || !string.IsNullOrWhiteSpace(product.DrzitelPovoleniItem?.Name)
               || (showCatalog && !string.IsNullOrWhiteSpace(PublicCatalog(product)))
               || !string.IsNullOrWhiteSpace(SelectedUnitFor(product))
               || (product.PackToBase is > 0m && !string.IsNullOrWhiteSpace(product.ZAKLADNI_Jednotka))
               || (showPackagePrice && product.CenaKomponenty > 0m)
               || !string.IsNullOrWhiteSpace(product.Poznamka1);

        /// <summary>
        /// Two decimals in the current thread culture with the currency suffix added. For example,
        /// 1234.5 gives "1,234.50 Kč" under en-US but uses culture-specific separators elsewhere.
        /// </summary>
        private static string FormatCurrency(decimal value)
            => value.ToString("N2", CultureInfo.CurrentCulture) + " Kč";

        /// <summary>
        /// Three-form plural selection: 1 takes singular, 2 to 4 take the "few" form, and
        /// everything else, including 0, negatives and 5 or more, takes "many". Examples: 3 gives
        /// "3 přípravky", 5 gives "5 přípravků", 0 gives "0 přípravků".
        /// </summary>
        private static string CountLabel(int count, string singular, string few, string many)
            => count == 1
                ? $"1 {singular}"
                : count >= 2 && count <= 4
                    ? $"{count} {few}"
                    : $"{count} {many}";

        /// <summary>
        /// Summary row for a product panel: numbered badge, small numbered label, name or fallback
        /// name, and an optional biological-function pill when showFunction is set.
        /// </summary>
        private static RenderFragment ProductSummary(ProductItem product, int index, bool showFunction = false)
            => builder =>
            {
                builder.OpenElement(0, "summary");
                builder.AddAttribute(1, "class", "product-full-detail__product-heading");
                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", "product-full-detail__product-index");
                builder.AddAttribute(4, "aria-hidden", "true");
                builder.AddContent(5, index);
                builder.CloseElement();
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "product-full-detail__product-heading-text");
                builder.OpenElement(8, "small");
                builder.AddContent(9, $"Přípravek {index}");
                builder.CloseElement();
                builder.OpenElement(10, "strong");
                builder.AddContent(11, ProductName(product, index));
                builder.CloseElement();
                builder.CloseElement();
                if (showFunction && !string.IsNullOrWhiteSpace(product.BiologickaFunkcePlnyText))
                {
                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "class", "product-full-detail__product-function");
                    builder.AddContent(14, product.BiologickaFunkcePlnyText);
                    builder.CloseElement();
                }
                builder.CloseElement();
            };

        /// <summary>
        /// The wrapper div is always emitted so CSS selectors aimed at facts-content always match.
        /// The list itself depends on HasProductFacts. If the note is the only fact present, the
        /// list is rendered with no rows and the note follows it.
        /// </summary>
        private static RenderFragment ProductFacts(
            ProductItem product,
            bool showCatalog,
            bool showPackagePrice,
            bool showSummaryFacts = true)
            => builder =>
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "product-full-detail__facts-content");
                if (HasProductFacts(product, showCatalog, showPackagePrice, showSummaryFacts))
                {
                    builder.OpenElement(2, "dl");
                    builder.AddAttribute(3, "class", "product-full-detail__facts");
                    if (!string.IsNullOrWhiteSpace(product.FormaName))
                        builder.AddContent(4, FactRow("Formulační úprava", product.FormaName));
                    if (showSummaryFacts && !string.IsNullOrWhiteSpace(product.Baleni))
                        builder.AddContent(5, FactRow("Hromadné balení", product.Baleni));
                    if (showSummaryFacts && !string.IsNullOrWhiteSpace(product.BiologickaFunkcePlnyText))
                        builder.AddContent(6, FactRow("Biologická funkce", product.BiologickaFunkcePlnyText));
                    if (!string.IsNullOrWhiteSpace(product.UcinnaLatkaPlnyText))
                        builder.AddContent(7, FactRow("Účinná látka", product.UcinnaLatkaPlnyText));
                    if (!string.IsNullOrWhiteSpace(product.VyrobceItem?.Name))
                        builder.AddContent(8, FactRow("Výrobce", product.VyrobceItem.Name));
                    if (!string.IsNullOrWhiteSpace(product.DrzitelPovoleniItem?.Name))
                        builder.AddContent(9, FactRow("Držitel povolení", product.DrzitelPovoleniItem.Name));
                    // PublicCatalog is called twice, once for the test and once for the value.
                    // Both calls return the same result because it depends only on
                    // product.Katalog.
                    if (showCatalog && !string.IsNullOrWhiteSpace(PublicCatalog(product)))
                        builder.AddContent(10, FactRow("Katalogové číslo", PublicCatalog(product)));
                    if (!string.IsNullOrWhiteSpace(SelectedUnitFor(product)))
                        builder.AddContent(11, FactRow("Zvolená jednotka", SelectedUnitFor(product)));
                    // The PackToBase is > 0m pattern rejects null, zero and negative values. "G29"
                    // drops trailing zeros, so 5.000 is shown as "5" before the base unit.
                    if (product.PackToBase is > 0m && !string.IsNullOrWhiteSpace(product.ZAKLADNI_Jednotka))
                        builder.AddContent(12, FactRow("Obsah balení", $"{product.PackToBase!.Value.ToString("G29", CultureInfo.CurrentCulture)} {product.ZAKLADNI_Jednotka}"));
                    if (showPackagePrice && product.CenaKomponenty > 0m)
                        builder.AddContent(13, FactRow("Cena produktu v balíčku", FormatCurrency(product.CenaKomponenty)));
                    builder.CloseElement();

                    if (!string.IsNullOrWhiteSpace(product.Poznamka1))
                    {
                        builder.OpenElement(14, "div");
                        builder.AddAttribute(15, "class", "product-full-detail__note");
                        builder.AddMarkupContent(16, "<i class=\"fas fa-exclamation-triangle\" aria-hidden=\"true\"></i>");
                        builder.OpenElement(17, "span");
                        builder.AddContent(18, product.Poznamka1);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                else if (showSummaryFacts)
                {
                    builder.AddMarkupContent(19, "<p class=\"product-full-detail__empty\">Pro tento přípravek nejsou dostupné další základní informace.</p>");
                }
                builder.CloseElement();
            };

        /// <summary>
        /// Instance method rather than static because each crop group reads and reports its open
        /// state through the controlled-mode members. One details element is built per
        /// OznaceniItem.
        /// </summary>
        private RenderFragment ProductUsage(ProductItem product, bool collapseCropGroups)
            => builder =>
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "product-full-detail__uses");
                if (product.OznaceniItems?.Any() == true)
                {
                    foreach (OznaceniItem indication in product.OznaceniItems!)
                    {
                        // In controlled mode membership in ExpandedUsageGroups decides the state
                        // and the default is ignored. Otherwise the group opens unless
                        // collapseCropGroups is set.
                        bool expanded = IsUsageGroupExpanded(indication, !collapseCropGroups);
                        builder.OpenElement(2, "details");
                        builder.AddAttribute(3, "class", "product-full-detail__use-group");
                        builder.AddAttribute(4, "open", expanded);
                        // Keyed by the indication instance so each group's DOM and open state stay
                        // with the same OznaceniItem across re-renders.
                        builder.SetKey(indication);

                        builder.OpenElement(5, "summary");
                        builder.AddAttribute(6, "class", "product-full-detail__crop-heading");
                        // The click is always wired. In uncontrolled mode ToggleUsageGroup returns
                        // at once and the browser toggles the details element natively.
                        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleUsageGroup(indication)));
                        // Default handling is prevented only in controlled mode, so the browser
                        // does not toggle the element itself. The open attribute then changes only
                        // when the parent updates ExpandedUsageGroups and re-renders.
                        builder.AddEventPreventDefaultAttribute(8, "onclick", HasControlledUsageGroups);
                        builder.OpenElement(9, "span");
                        builder.AddContent(10, CropName(product, indication));
                        builder.CloseElement();
                        if (indication.PouzitiItems?.Any() == true)
                        {
                            builder.OpenElement(11, "small");
                            // All three plural forms are the same word, so only the number
                            // changes, for example "3 použití".
                            builder.AddContent(12, CountLabel(indication.PouzitiItems.Count, "použití", "použití", "použití"));
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        // The indication is handed to the child component before the use cards and
                        // sits directly under the crop heading.
                        builder.OpenComponent<COMPONENT_OznaceniOP>(13);
                        builder.AddComponentParameter(14, "Item", indication);
                        builder.CloseComponent();

                        if (indication.PouzitiItems?.Any() == true)
                        {
                            builder.OpenElement(15, "div");
                            builder.AddAttribute(16, "class", "product-full-detail__cards");
                            foreach (PouzitiItem use in indication.PouzitiItems)
                                builder.AddContent(17, UseCard(use, indication));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                else
                {
                    // Shown when the product has no usage records at all. This is why
                    // HasUsageSection can be true for a package whose components have none.
                    builder.AddMarkupContent(18, "<p class=\"product-full-detail__empty\">Pro tento přípravek nejsou dostupné záznamy použití.</p>");
                }
                builder.CloseElement();
            };

        /// <summary>
        /// Both parts are required: a set without a callback, or a callback without a set, leaves
        /// the groups uncontrolled.
        /// </summary>
        private bool HasControlledUsageGroups => ExpandedUsageGroups is not null && UsageGroupToggled.HasDelegate;

        /// <summary>
        /// The null-forgiving access holds because controlled mode already guarantees the set is
        /// non-null.
        /// </summary>
        private bool IsUsageGroupExpanded(OznaceniItem indication, bool defaultExpanded)
            => HasControlledUsageGroups ? ExpandedUsageGroups!.Contains(indication) : defaultExpanded;

        /// <summary>
        /// Forwards the toggle only in controlled mode and otherwise completes at once, leaving the
        /// native toggle to the browser.
        /// </summary>
        private Task ToggleUsageGroup(OznaceniItem indication)
            => HasControlledUsageGroups
                ? UsageGroupToggled.InvokeAsync(indication)
                : Task.CompletedTask;

        /// <summary>
        /// One usage record as a card: an optional crop heading and then only the non-blank usage
        /// fields as definition rows. indication may be null, in which case any non-blank crop name
        /// is shown.
        /// </summary>
        private static RenderFragment UseCard(PouzitiItem use, OznaceniItem? indication = null)
            => builder =>
            {
                builder.OpenElement(0, "article");
                builder.AddAttribute(1, "class", "product-full-detail__mini-card product-full-detail__mini-card--use");
                if (ShouldShowUseCrop(use, indication))
                {
                    builder.OpenElement(2, "h4");
                    builder.AddContent(3, NormalizeCrop(use.MDB_Pouziti_Plodina));
                    builder.CloseElement();
                }
                builder.OpenElement(4, "dl");
                builder.AddAttribute(5, "class", "product-full-detail__facts");
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_SkodCin))
                    builder.AddContent(6, FactRow("Indikace", use.MDB_Pouziti_SkodCin));
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_Davkovani))
                    builder.AddContent(7, FactRow("Dávkování", use.MDB_Pouziti_Davkovani));
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_OchrLh))
                    builder.AddContent(8, FactRow("Ochranná lhůta", use.MDB_Pouziti_OchrLh));
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_PocetAplikaci))
                    builder.AddContent(9, FactRow("Počet aplikací", use.MDB_Pouziti_PocetAplikaci));
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_LetApl))
                    builder.AddContent(10, FactRow("Letecká aplikace", use.MDB_Pouziti_LetApl));
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_Moreni))
                    builder.AddContent(11, FactRow("Moření", use.MDB_Pouziti_Moreni));
                if (!string.IsNullOrWhiteSpace(use.MDB_Pouziti_Poznamka))
                    builder.AddContent(12, FactRow("Poznámka", use.MDB_Pouziti_Poznamka));
                builder.CloseElement();
                builder.CloseElement();
            };

        /// <summary>
        /// Examples: use crop "Winter  wheat" under group "winter wheat" normalizes to equal text
        /// ignoring case, so it is hidden. A use crop under a group with a blank crop is shown. A
        /// blank use crop is never shown.
        /// </summary>
        private static bool ShouldShowUseCrop(PouzitiItem use, OznaceniItem? indication)
        {
            string? cropName = NormalizeCrop(use.MDB_Pouziti_Plodina);
            if (cropName is null) return false;
            string? groupName = NormalizeCrop(indication?.MDB_OZNACENI_PLODINA);
            return groupName is null || !string.Equals(cropName, groupName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splitting with a null separator array splits on any whitespace, and RemoveEmptyEntries
        /// drops the empty pieces. For example, "  winter \t wheat " becomes "winter wheat"; blank
        /// input gives null.
        /// </summary>
        private static string? NormalizeCrop(string? value)
            => string.IsNullOrWhiteSpace(value)
                ? null
                : string.Join(' ', value.Split(null as char[], StringSplitOptions.RemoveEmptyEntries));

        /// <summary>
        /// Global, unscoped stylesheet emitted with the markup, so its rules apply to the whole
        /// page, including the surrounding dialog and sheet classes it targets. Desktop rules hang
        /// off the "--desktop" and "--desktop-product" modifiers and are relaxed below 900px and
        /// 600px widths. Class names used in the render methods must match these selectors.
        /// </summary>
        private const string DetailStyles = """
        <style>
            .product-detail-dialog.e-dialog { display: flex; max-width: calc(100vw - 20px); max-height: calc(100dvh - 20px); flex-direction: column; border-radius: 14px; overflow: hidden; }
            .product-detail-dialog .e-dlg-header-content { padding: 13px 16px; border-bottom: 1px solid #dbe4e9; }
            .product-detail-dialog .e-dlg-header { color: #12384d; font-size: 18px; font-weight: 800; }
            .product-detail-dialog .e-dlg-content { display: flex; flex: 1 1 auto; min-height: 0; padding: 0 !important; overflow: hidden; background: #f5f8fa; }
            .product-detail-sheet { display: flex; width: 100%; height: 100%; min-height: 0; flex-direction: column; background: #f5f8fa; }
            .product-detail-sheet__header,
            .product-detail-sheet__footer { display: none; }
            .product-detail-sheet__body { flex: 1 1 auto; min-height: 0; overflow: auto; overscroll-behavior: contain; }
            .product-full-detail { color: #17364b; background: #f5f8fa; min-height: 100%; padding: 12px; }
            .product-full-detail__hero { display: flex; justify-content: space-between; gap: 16px; padding: 4px 4px 14px; }
            .product-full-detail__badges { display: flex; flex-wrap: wrap; gap: 7px; align-items: center; }
            .product-full-detail__badge { padding: 4px 9px; border-radius: 999px; color: #075e4c; background: #dff4ed; font-size: 12px; font-weight: 700; }
            .product-full-detail__catalog { color: #657785; font-size: 12px; }
            .product-full-detail__pack { margin: 8px 0 0; color: #536a7a; }
            .product-full-detail__price { display: flex; flex-direction: column; text-align: right; white-space: nowrap; }
            .product-full-detail__price del { color: #7c8992; font-size: 12px; }
            .product-full-detail__price strong { color: #0c3149; font-size: 18px; }
            .product-full-detail__price strong.is-action { color: #b42828; }
            .product-full-detail__price span { color: #6a7b87; font-size: 11px; }
            .product-full-detail__section { margin: 0 0 10px; border: 1px solid #d9e2e8; border-radius: 10px; background: #fff; overflow: hidden; }
            .product-full-detail__section > summary { display: flex; gap: 9px; align-items: center; padding: 13px 14px; color: #0b674f; font-weight: 800; cursor: pointer; list-style: none; }
            .product-full-detail__section > summary::-webkit-details-marker { display: none; }
            .product-full-detail__section > summary::after { content: ''; width: 7px; height: 7px; margin-left: auto; flex: 0 0 auto; border-right: 2px solid #08745b; border-bottom: 2px solid #08745b; transform: rotate(45deg); transition: transform .2s ease; }
            .product-full-detail__section[open] > summary::after { transform: rotate(225deg); }
            .product-full-detail__section[open] > summary { border-bottom: 1px solid #e6ecef; }
            .product-full-detail__section-count { margin-left: auto; padding: 3px 8px; color: #42685d; background: #e6f2ee; border-radius: 999px; font-size: 10px; font-weight: 800; }
            .product-full-detail__section > .product-full-detail__section-summary--count::after { margin-left: 4px; }
            .product-full-detail__product-groups { display: grid; gap: 11px; padding: 12px 14px 14px; }
            .product-full-detail__product-panel { min-width: 0; border: 1px solid #cfded9; border-radius: 10px; background: #fff; overflow: hidden; }
            .product-full-detail__product-heading { display: flex; min-height: 48px; gap: 10px; align-items: center; padding: 11px 12px; color: #24483e; background: linear-gradient(135deg, #edf7f3, #f8fbfa); cursor: pointer; list-style: none; }
            .product-full-detail__product-heading::-webkit-details-marker { display: none; }
            .product-full-detail__product-heading::after,
            .product-full-detail__component-summary::after { content: ''; width: 7px; height: 7px; margin-left: auto; flex: 0 0 auto; border-right: 2px solid #08745b; border-bottom: 2px solid #08745b; transform: rotate(45deg); transition: transform .2s ease; }
            .product-full-detail__product-panel[open] > .product-full-detail__product-heading::after,
            .product-full-detail__mini-card--component[open] > .product-full-detail__component-summary::after { transform: rotate(225deg); }
            .product-full-detail__product-panel[open] > .product-full-detail__product-heading,
            .product-full-detail__mini-card--component[open] > .product-full-detail__component-summary { border-bottom: 1px solid #d8e6e1; }
            .product-full-detail__product-heading:focus-visible,
            .product-full-detail__component-summary:focus-visible { outline: 3px solid rgba(8, 116, 91, .22); outline-offset: -3px; }
            .product-full-detail__product-index { display: grid; width: 30px; min-width: 30px; height: 30px; place-items: center; color: #fff; background: #08745b; border-radius: 9px; font-size: 12px; font-weight: 850; }
            .product-full-detail__product-heading-text { display: flex; min-width: 0; flex: 1 1 auto; flex-direction: column; }
            .product-full-detail__product-heading-text small { color: #5d756d; font-size: 10px; font-weight: 750; letter-spacing: .045em; text-transform: uppercase; }
            .product-full-detail__product-heading-text strong { color: #183f34; overflow-wrap: anywhere; }
            .product-full-detail__product-function,
            .product-full-detail__component-function { flex: 0 1 auto; max-width: 220px; padding: 4px 8px; overflow: hidden; color: #2d6253; background: #e6f3ee; border: 1px solid #c9e0d8; border-radius: 999px; font-size: 10px; font-weight: 800; text-overflow: ellipsis; white-space: nowrap; }
            .product-full-detail__facts { margin: 0; padding: 4px 14px 12px; }
            .product-full-detail__facts.product-full-detail__package-facts { margin: 12px 14px 0; padding: 0 12px; border: 1px solid #cfe0da; border-radius: 9px; background: #f3f9f7; }
            .product-full-detail__facts > div { display: grid; grid-template-columns: minmax(120px, 35%) 1fr; gap: 12px; padding: 8px 0; border-bottom: 1px solid #edf1f3; }
            .product-full-detail__facts > div:last-child { border-bottom: 0; }
            .product-full-detail__facts dt { color: #60717e; font-size: 12px; font-weight: 700; }
            .product-full-detail__facts dd { margin: 0; min-width: 0; overflow-wrap: anywhere; }
            .product-full-detail__note { display: flex; gap: 10px; margin: 0 14px 12px; padding: 10px 12px; border-radius: 8px; color: #59470a; background: #fff8d9; }
            .product-full-detail__package-note { margin-top: 10px; }
            .product-full-detail__note i { margin-top: 3px; color: #b28700; }
            .product-full-detail__empty { margin: 0; padding: 13px 14px; color: #6a7b87; font-size: 13px; }
            .product-full-detail__cards, .product-full-detail__documents { display: grid; gap: 9px; padding: 12px 14px 14px; }
            .product-full-detail__cards { grid-template-columns: repeat(auto-fit, minmax(260px, 1fr)); }
            .product-full-detail__mini-card { display: flex; flex-direction: column; gap: 4px; padding: 12px; border: 1px solid #dce5e9; border-radius: 8px; background: #fbfcfd; }
            .product-full-detail__mini-card h4 { margin: 0 0 6px; color: #0b674f; }
            .product-full-detail__mini-card small { color: #697a86; }
            .product-full-detail__mini-card .product-full-detail__facts { padding: 0; }
            .product-full-detail__mini-card--component { display: block; padding: 0; }
            .product-full-detail__component-summary { display: flex; min-height: 48px; gap: 10px; align-items: center; padding: 11px 12px; cursor: pointer; list-style: none; }
            .product-full-detail__component-summary::-webkit-details-marker { display: none; }
            .product-full-detail__component-heading { display: flex; min-width: 0; flex: 1 1 auto; flex-direction: column; }
            .product-full-detail__component-label { color: #08745b; font-size: 10px; font-weight: 800; letter-spacing: .045em; text-transform: uppercase; }
            .product-full-detail__component-heading strong { color: #183f34; overflow-wrap: anywhere; }
            .product-full-detail__component-heading small { color: #697a86; }
            .product-full-detail__component-price { flex: 0 0 auto; color: #24483e; font-size: 12px; font-weight: 800; white-space: nowrap; }
            .product-full-detail__mini-card .product-full-detail__component-facts { padding: 4px 12px 10px; }
            .product-full-detail__documents { grid-template-columns: repeat(auto-fit, minmax(220px, 1fr)); }
            .product-full-detail__documents button { display: grid; grid-template-columns: 26px 1fr 18px; gap: 9px; align-items: center; padding: 11px; border: 1px solid #b9d8ce; border-radius: 8px; color: #075e4c; background: #f7fffc; text-align: left; cursor: pointer; }
            .product-full-detail__documents button > span { display: flex; min-width: 0; flex-direction: column; }
            .product-full-detail__documents small { color: #657785; overflow: hidden; text-overflow: ellipsis; white-space: nowrap; }
            .product-full-detail__uses { display: grid; gap: 12px; padding: 12px 14px 14px; }
            .product-full-detail__product-panel > .product-full-detail__uses { padding: 10px; }
            .product-full-detail__use-group { border: 1px solid #dce5e9; border-radius: 9px; overflow: hidden; }
            .product-full-detail__crop-heading { display: flex; gap: 10px; align-items: center; margin: 0; padding: 11px 13px; color: #fff; background: #0a725b; font-size: 15px; cursor: pointer; list-style: none; }
            .product-full-detail__crop-heading::-webkit-details-marker { display: none; }
            .product-full-detail__crop-heading > span { min-width: 0; flex: 1 1 auto; overflow-wrap: anywhere; }
            .product-full-detail__crop-heading small { padding: 3px 8px; color: #eafff8; background: rgba(255, 255, 255, .16); border: 1px solid rgba(255, 255, 255, .2); border-radius: 999px; font-size: 10px; font-weight: 750; white-space: nowrap; }
            .product-full-detail__crop-heading::after { content: ''; width: 7px; height: 7px; flex: 0 0 auto; border-right: 2px solid rgba(255, 255, 255, .9); border-bottom: 2px solid rgba(255, 255, 255, .9); transform: rotate(45deg); transition: transform .2s ease; }
            .product-full-detail__use-group[open] > .product-full-detail__crop-heading::after { transform: rotate(225deg); }
            .product-full-detail__crop-heading:focus-visible { outline: 3px solid rgba(255, 255, 255, .38); outline-offset: -3px; }
            .product-full-detail--desktop {
                min-height: 0;
                padding: 0;
                color: #24483e;
                background: transparent;
            }

            .product-full-detail--desktop .product-full-detail__hero {
                align-items: center;
                margin-bottom: 14px;
                padding: 18px 20px;
                background: linear-gradient(135deg, #ffffff 0%, #edf8f4 100%);
                border: 1px solid #cbded7;
                border-radius: 16px;
                box-shadow: 0 8px 24px rgba(28, 73, 61, .08);
            }

            .product-full-detail--desktop .product-full-detail__hero > div:first-child {
                min-width: 0;
                flex: 1 1 auto;
            }

            .product-full-detail__desktop-identity {
                display: flex;
                min-width: 0;
                gap: 14px;
                align-items: center;
            }

            .product-full-detail__desktop-icon {
                display: grid;
                width: 48px;
                min-width: 48px;
                height: 48px;
                place-items: center;
                color: #ffffff;
                background: linear-gradient(135deg, #08745b, #0a8b6c);
                border-radius: 14px;
                box-shadow: 0 7px 16px rgba(8, 116, 91, .22);
                font-size: 18px;
            }

            .product-full-detail__desktop-copy {
                display: flex;
                min-width: 0;
                flex-direction: column;
                gap: 3px;
            }

            .product-full-detail__desktop-copy > small {
                color: #648078;
                font-size: 10px;
                font-weight: 850;
                letter-spacing: .07em;
                text-transform: uppercase;
            }

            .product-full-detail__desktop-copy h2 {
                margin: 0;
                color: #173f35;
                font-size: clamp(1rem, 1.35vw, 1.25rem);
                font-weight: 900;
                line-height: 1.25;
                overflow-wrap: anywhere;
            }

            .product-full-detail__desktop-meta {
                display: flex;
                flex-wrap: wrap;
                gap: 6px;
                margin-top: 3px;
            }

            .product-full-detail__desktop-meta > span {
                display: inline-flex;
                gap: 5px;
                align-items: center;
                padding: 3px 8px;
                color: #49675f;
                background: rgba(255, 255, 255, .78);
                border: 1px solid #d4e4de;
                border-radius: 999px;
                font-size: 10px;
                font-weight: 750;
            }

            .product-full-detail--desktop .product-full-detail__price {
                min-width: 135px;
                padding-left: 18px;
                border-left: 1px solid #d4e3de;
            }

            .product-full-detail--desktop .product-full-detail__price strong {
                color: #075e4c;
                font-size: 20px;
                font-weight: 900;
            }

            .product-full-detail--desktop .product-full-detail__desktop-note {
                margin: 0 0 14px;
                border: 1px solid #ead99a;
                border-left: 4px solid #c6920c;
                border-radius: 11px;
            }

            .product-full-detail--desktop .product-full-detail__section {
                margin-bottom: 14px;
                border-color: #cadcd5;
                border-radius: 14px;
                box-shadow: 0 5px 18px rgba(28, 73, 61, .06);
            }

            .product-full-detail--desktop .product-full-detail__section > summary {
                min-height: 54px;
                padding: 14px 17px;
                color: #075e4c;
                background: linear-gradient(180deg, #ffffff, #f6faf8);
                font-size: .82rem;
            }

            .product-full-detail--desktop .product-full-detail__section > .product-full-detail__cards {
                grid-template-columns: 1fr;
                gap: 12px;
                padding: 14px 16px 16px;
            }

            .product-full-detail--desktop .product-full-detail__mini-card--component,
            .product-full-detail--desktop .product-full-detail__product-panel,
            .product-full-detail--desktop .product-full-detail__use-group {
                border-color: #cbded7;
                border-radius: 12px;
                box-shadow: 0 3px 12px rgba(32, 76, 64, .05);
            }

            .product-full-detail--desktop .product-full-detail__component-summary {
                min-height: 62px;
                padding: 12px 14px;
                background: linear-gradient(135deg, #f8fcfa, #edf7f3);
            }

            .product-full-detail--desktop .product-full-detail__component-heading strong {
                font-size: .86rem;
                font-weight: 900;
            }

            .product-full-detail--desktop .product-full-detail__mini-card--component > .product-full-detail__facts-content > .product-full-detail__facts {
                display: grid;
                grid-template-columns: repeat(2, minmax(0, 1fr));
                gap: 0 24px;
                padding: 8px 14px 12px;
            }

            .product-full-detail--desktop-product .product-full-detail__section > .product-full-detail__facts-content > .product-full-detail__facts {
                display: grid;
                grid-template-columns: repeat(2, minmax(0, 1fr));
                gap: 0 28px;
                padding: 10px 18px 14px;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage {
                border-top: 1px solid #cbded7;
                background: #f8fbfa;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage > header {
                display: flex;
                gap: 10px;
                align-items: center;
                padding: 12px 14px 2px;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage > header > span:first-child {
                display: grid;
                width: 32px;
                min-width: 32px;
                height: 32px;
                place-items: center;
                color: #08745b;
                background: #e2f1ec;
                border-radius: 9px;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage > header > span:last-child {
                display: flex;
                min-width: 0;
                flex-direction: column;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage > header strong {
                color: #24483e;
                font-size: .78rem;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage > header small {
                color: #687d76;
                font-size: .65rem;
                line-height: 1.35;
            }

            .product-full-detail--desktop .product-full-detail__desktop-component-usage > .product-full-detail__uses {
                padding: 10px 14px 14px;
            }

            .product-full-detail--desktop .product-full-detail__product-groups--uses {
                gap: 12px;
                padding: 14px 16px 16px;
            }

            .product-full-detail--desktop .product-full-detail__product-heading {
                min-height: 60px;
                padding: 12px 14px;
            }

            .product-full-detail--desktop .product-full-detail__product-heading-text strong {
                font-size: .88rem;
                font-weight: 900;
            }

            .product-full-detail--desktop .product-full-detail__crop-heading {
                padding: 12px 15px;
                background: linear-gradient(135deg, #08745b, #0a8064);
                font-size: .84rem;
            }

            .product-full-detail--desktop .product-full-detail__use-group > .product-full-detail__cards {
                grid-template-columns: repeat(auto-fit, minmax(300px, 1fr));
                gap: 11px;
                padding: 13px;
                background: #f8fbfa;
                border-top: 1px solid #dce8e4;
            }

            .product-full-detail--desktop .product-full-detail__mini-card--use {
                padding: 13px;
                background: #ffffff;
                border-color: #d6e3df;
                border-radius: 10px;
            }

            @media (max-width: 900px) {
                .product-full-detail--desktop .product-full-detail__hero {
                    align-items: stretch;
                    flex-direction: column;
                }

                .product-full-detail--desktop .product-full-detail__price {
                    min-width: 0;
                    padding: 10px 0 0;
                    border-top: 1px solid #d4e3de;
                    border-left: 0;
                    text-align: left;
                }

                .product-full-detail--desktop .product-full-detail__mini-card--component > .product-full-detail__facts-content > .product-full-detail__facts {
                    grid-template-columns: 1fr;
                }

                .product-full-detail--desktop-product .product-full-detail__section > .product-full-detail__facts-content > .product-full-detail__facts {
                    grid-template-columns: 1fr;
                }
            }

            @media (max-width: 600px) {
                .product-full-detail { padding: 8px; }
                .product-full-detail__hero { padding-inline: 3px; }
                .product-full-detail__facts > div { grid-template-columns: 112px 1fr; gap: 8px; }
                .product-full-detail__cards, .product-full-detail__documents { grid-template-columns: 1fr; padding-inline: 10px; }
                .product-full-detail__uses { padding-inline: 10px; }
                .product-full-detail__product-groups { padding-inline: 10px; }
            }
        </style>
        """;
    }
}
