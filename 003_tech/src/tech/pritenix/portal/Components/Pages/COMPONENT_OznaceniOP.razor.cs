/*
 * Renders a regulatory overview section for one OznaceniItem, sorting its non-blank text fields
 * into up to five articles inside one grid: water protection zones, water organism limits, other
 * distances, bees and soil. Visibility is decided from the top down. HasAnyData hides the whole
 * section, each group flag hides an article, and each per-field Has check hides a single row. Rows
 * come from Field, which returns a fragment holding a dt/dd pair that BuildRenderTree inserts with
 * AddContent. A null Item, or one whose fields are all null or whitespace, renders nothing at all.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_OznaceniOP : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Returning before any OpenElement leaves the output empty instead of showing a
            // section with only its header. Because HasAnyData ORs the same checks used below, at
            // least one article is rendered whenever the section is.
            if (!HasAnyData)
                return;

            // Each OpenElement is matched by a CloseElement in reverse order, and the grid div and
            // then this section close at the end. The integer sequence numbers identify each
            // position for render diffing, so they must stay constant and unique within this
            // method.
            __builder.OpenElement(0, "section");
            __builder.AddAttribute(1, "class", "regulatory-overview");
            __builder.AddAttribute(2, "aria-label", "Bezpečnost a ochrana");
            __builder.AddAttribute(3, "b-d9sj29or9h");
            // The header is static markup inserted raw with AddMarkupContent. Item values below go
            // through AddContent and are therefore HTML-encoded as text.
            __builder.AddMarkupContent(4, "<header class=\"regulatory-overview__header\" b-d9sj29or9h><span class=\"regulatory-overview__header-icon\" aria-hidden=\"true\" b-d9sj29or9h><i class=\"fas fa-shield-alt\" b-d9sj29or9h></i></span>\n            <span class=\"regulatory-overview__header-copy\" b-d9sj29or9h><span class=\"regulatory-overview__eyebrow\" b-d9sj29or9h>Bezpečnostní údaje</span>\n                <h4 b-d9sj29or9h>Ochrana a regulační omezení</h4></span></header>\n\n        ");

            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "regulatory-overview__grid");
            __builder.AddAttribute(7, "b-d9sj29or9h");

            if (HasWaterZones)
            {
                __builder.OpenElement(8, "article");
                __builder.AddAttribute(9, "class", "regulatory-overview__group regulatory-overview__group--water");
                __builder.AddAttribute(10, "b-d9sj29or9h");
                __builder.AddMarkupContent(11, "<h5 b-d9sj29or9h><i class=\"fas fa-tint\" aria-hidden=\"true\" b-d9sj29or9h></i> Ochranná pásma vod</h5>\n                    ");
                __builder.OpenElement(12, "dl");
                __builder.AddAttribute(13, "b-d9sj29or9h");
                // Has(Item?.X) returns true only when Item is non-null, which is why the following
                // Item.MDB_OZNACENI_OP1 can be dereferenced without ?. For example, a group with
                // OP1 set and OP2 blank shows a single row.
                if (Has(Item?.MDB_OZNACENI_OP1))
                    __builder.AddContent(14, Field("OP II. st. – podzemní voda", Item.MDB_OZNACENI_OP1));
                if (Has(Item?.MDB_OZNACENI_OP2))
                    __builder.AddContent(15, Field("OP II. st. – povrchová voda", Item.MDB_OZNACENI_OP2));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // The article appears when any of the three distance fields is non-blank, and blank
            // ones are left out. With only SVAH2 filled, the article holds the note and one row.
            if (HasWaterOrganismLimits)
            {
                __builder.OpenElement(16, "article");
                __builder.AddAttribute(17, "class", "regulatory-overview__group regulatory-overview__group--organisms");
                __builder.AddAttribute(18, "b-d9sj29or9h");
                __builder.AddMarkupContent(19, "<h5 b-d9sj29or9h><i class=\"fas fa-water\" aria-hidden=\"true\" b-d9sj29or9h></i> Ochrana vodních organismů</h5>\n                    ");
                __builder.AddMarkupContent(20, "<p class=\"regulatory-overview__group-note\" b-d9sj29or9h>Hodnoty v hranatých závorkách uvádějí varianty pro redukční trysky 50 %, 75 % a 90 %.</p>\n                    ");
                __builder.OpenElement(21, "dl");
                __builder.AddAttribute(22, "b-d9sj29or9h");
                if (Has(Item?.MDB_OZNACENI_POVRCH))
                    __builder.AddContent(23, Field("Vzdálenost od povrchové vody (m)", Item.MDB_OZNACENI_POVRCH));
                if (Has(Item?.MDB_OZNACENI_SVAH1))
                    __builder.AddContent(24, Field("Svažitý pozemek – vegetační pás (m)", Item.MDB_OZNACENI_SVAH1));
                if (Has(Item?.MDB_OZNACENI_SVAH2))
                    __builder.AddContent(25, Field("Svažitý pozemek – omezení u vody (m)", Item.MDB_OZNACENI_SVAH2));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            if (HasOtherDistances)
            {
                __builder.OpenElement(26, "article");
                __builder.AddAttribute(27, "class", "regulatory-overview__group regulatory-overview__group--distance");
                __builder.AddAttribute(28, "b-d9sj29or9h");
                __builder.AddMarkupContent(29, "<h5 b-d9sj29or9h><i class=\"fas fa-ruler-combined\" aria-hidden=\"true\" b-d9sj29or9h></i> Ochranné vzdálenosti</h5>\n                    ");
                __builder.OpenElement(30, "dl");
                __builder.AddAttribute(31, "b-d9sj29or9h");
                if (Has(Item?.MDB_OZNACENI_OKRAJ1))
                    __builder.AddContent(32, Field("Necílové rostliny a členovci – vzdálenost (m)", Item.MDB_OZNACENI_OKRAJ1));
                if (Has(Item?.MDB_OZNACENI_OKRAJ2))
                    __builder.AddContent(33, Field("Zranitelné skupiny obyvatel – vzdálenost (m)", Item.MDB_OZNACENI_OKRAJ2));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // Bees and soil each depend on a single field, so they test Has directly instead of
            // using a grouped flag, and the field inside needs no second check.
            if (Has(Item?.MDB_OZNACENI_VCELY))
            {
                __builder.OpenElement(34, "article");
                __builder.AddAttribute(35, "class", "regulatory-overview__group regulatory-overview__group--bees");
                __builder.AddAttribute(36, "b-d9sj29or9h");
                __builder.AddMarkupContent(37, "<h5 b-d9sj29or9h><i class=\"fas fa-bug\" aria-hidden=\"true\" b-d9sj29or9h></i> Riziko pro včely</h5>\n                    ");
                __builder.OpenElement(38, "dl");
                __builder.AddAttribute(39, "b-d9sj29or9h");
                __builder.AddContent(40, Field("Klasifikace a omezení", Item.MDB_OZNACENI_VCELY));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            if (Has(Item?.MDB_OZNACENI_POZEMEK))
            {
                __builder.OpenElement(41, "article");
                __builder.AddAttribute(42, "class", "regulatory-overview__group regulatory-overview__group--soil");
                __builder.AddAttribute(43, "b-d9sj29or9h");
                __builder.AddMarkupContent(44, "<h5 b-d9sj29or9h><i class=\"fas fa-seedling\" aria-hidden=\"true\" b-d9sj29or9h></i> Podzemní voda a půdní organismy</h5>\n                    ");
                __builder.OpenElement(45, "dl");
                __builder.AddAttribute(46, "b-d9sj29or9h");
                __builder.AddContent(47, Field("Maximální počet aplikací na stejném pozemku (×)", Item.MDB_OZNACENI_POZEMEK));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
        }
        [Parameter]
        [EditorRequired]
        public OznaceniItem? Item { get; set; }

        /// <summary>
        /// HasAnyData must list the same conditions that open articles in BuildRenderTree. A group
        /// added there but not here would stay hidden whenever it is the only group with data.
        /// </summary>
        private bool HasAnyData =>
            HasWaterZones ||
            HasWaterOrganismLimits ||
            HasOtherDistances ||
            Has(Item?.MDB_OZNACENI_VCELY) ||
            Has(Item?.MDB_OZNACENI_POZEMEK);

        private bool HasWaterZones =>
            Has(Item?.MDB_OZNACENI_OP1) ||
            Has(Item?.MDB_OZNACENI_OP2);

        private bool HasWaterOrganismLimits =>
            Has(Item?.MDB_OZNACENI_POVRCH) ||
            Has(Item?.MDB_OZNACENI_SVAH1) ||
            Has(Item?.MDB_OZNACENI_SVAH2);

        private bool HasOtherDistances =>
            Has(Item?.MDB_OZNACENI_OKRAJ1) ||
            Has(Item?.MDB_OZNACENI_OKRAJ2);

        /// <summary>
        /// IsNullOrWhiteSpace treats null, empty strings and strings of only spaces or tabs as
        /// absent. For example, "  " hides its row, and if every field is like that, the whole
        /// section is hidden.
        /// </summary>
        private static bool Has(string? value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// Returns a fragment instead of writing directly, so BuildRenderTree can place it with
        /// AddContent inside the current dl. Each call yields a div wrapping a dt with the label
        /// and a dd with the value, both added as encoded text; for example, Field("X", "5")
        /// becomes a div with dt X and dd 5.
        /// </summary>
        private static RenderFragment Field(string label, string value) => __builder =>
        {
            __builder.OpenElement(48, "div");
            __builder.AddAttribute(49, "b-d9sj29or9h");
            __builder.OpenElement(50, "dt");
            __builder.AddAttribute(51, "b-d9sj29or9h");
            __builder.AddContent(52, label);
            __builder.CloseElement();
            __builder.AddMarkupContent(53, "\n        ");
            __builder.OpenElement(54, "dd");
            __builder.AddAttribute(55, "b-d9sj29or9h");
            __builder.AddContent(56, value);
            __builder.CloseElement();
            __builder.CloseElement();
        };
    }
}
