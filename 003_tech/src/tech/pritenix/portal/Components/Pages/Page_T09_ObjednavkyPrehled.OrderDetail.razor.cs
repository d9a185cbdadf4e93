/*
 * Renders the expanded detail of one order into the caller's render tree. It first asks
 * ComputeFieldInfosNON_UNIFORM about three line-level fields, then writes a compact header block
 * and a Syncfusion grid of the order's lines. In the header, every optional field appears only
 * when it has a value, and the internal comment texts also require Developer or Administrator user
 * mode. The flags from the helper decide whether the requested price, requested discount and
 * customer note columns are shown.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using PRITENIX.DATA;
using PRITENIX.HUB;
using Syncfusion.Blazor.Grids;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T09_ObjednavkyPrehled : ProductFunctionsComponent_v2, IDisposable
    {
		/// <summary>
		/// The argument is typed object and cast with as, so any non-order value behaves like null:
		/// the heading shows only its label, every conditional paragraph is skipped, and the grid
		/// receives no rows. Sequence numbers passed to the builder are constants per call site,
		/// because Blazor diffs render trees by them. They must stay unique within this method,
		/// including in the nested fragments.
		/// </summary>
		internal void RenderObjednavkaDetail(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3, object? objednavka)
			{
			PRITENIX.DATA.ObjednavkaItem? item = objednavka as PRITENIX.DATA.ObjednavkaItem;
			// Each tuple pairs a key with a selector that turns a line into a string. Numeric
			// fields go through ToString, so the helper only ever sees text. The returned
			// dictionary is later indexed with these exact three keys for the Visible parameters
			// of the grid columns. Adding a column that reads infos[...] therefore needs a
			// matching tuple here, or the lookup fails with a missing key.
			IDictionary<string, bool> infos = ComputeFieldInfosNON_UNIFORM(item?.Radky, ((ValueTuple<string, System.Func<ObjednavkaRadekItem, string>>)(ValueTuple.Create<string, System.Func<ObjednavkaRadekItem, string>>("Polozka_Poznamka_Zakaznik", pi => pi.Polozka_Poznamka_Zakaznik))),
                        ((ValueTuple<string, System.Func<ObjednavkaRadekItem, string>>)(ValueTuple.Create<string, System.Func<ObjednavkaRadekItem, string>>("Polozka_Pozadovana_Cena", pi => pi.Polozka_Pozadovana_Cena.ToString()))),
                        ((ValueTuple<string, System.Func<ObjednavkaRadekItem, string>>)(ValueTuple.Create<string, System.Func<ObjednavkaRadekItem, string>>("Polozka_Pozadovana_Sleva_Procenta", pi => pi.Polozka_Pozadovana_Sleva_Procenta.ToString()))));
					// The b-oon8ntiv82 attribute is the Blazor CSS isolation scope. Every element
					// here carries it so the page's scoped styles also apply inside this detail
					// fragment.
					__builder3.OpenElement(376, "div"); 
					__builder3.AddAttribute(377, "class", "detail-container"); 
									__builder3.AddAttribute(378, "b-oon8ntiv82"); 
					__builder3.OpenElement(379, "div"); 
					__builder3.AddAttribute(380, "class", "detail-info-compact p-1"); 
									__builder3.AddAttribute(381, "b-oon8ntiv82"); 
					__builder3.OpenElement(382, "h3"); 
									__builder3.AddAttribute(383, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(384, "Objednávka č. "); 
					// When item is null, AddContent gets null and writes nothing, leaving the
					// heading as just the label text.
					__builder3.AddContent(385, item?.Cislo); 
					__builder3.CloseElement(); 
					// The property pattern is false both for a null item and for a missing date,
					// so .Value below cannot fail. In the "dd.MM.yyyy" format the dots are literal
					// characters, so the separators stay the same under any culture, with
					// zero-padded day and month.
					if (item is { USER_PozadovaneDatumSplatnosti: not null })
					{
					__builder3.OpenElement(386, "p"); 
									__builder3.AddAttribute(387, "b-oon8ntiv82"); 
					// The label is raw markup, so the scope attribute has to be written into the
					// HTML string by hand. The value itself goes through AddContent and is
					// HTML-encoded, which keeps free-text fields from injecting markup.
					__builder3.AddMarkupContent(388, "<strong b-oon8ntiv82>Datum splatnosti:</strong> "); 
					__builder3.AddContent(389, item.USER_PozadovaneDatumSplatnosti.Value.ToString("dd.MM.yyyy")); 
					__builder3.CloseElement(); 
					}

					// With a null item, item?.ORDER_PuvodniPoptavkaCislo is null and
					// IsNullOrWhiteSpace returns true, so the block is skipped. Inside the block
					// item is therefore non-null. Values made only of whitespace are hidden as
					// well.
					if (!string.IsNullOrWhiteSpace(item?.ORDER_PuvodniPoptavkaCislo))
					{
					__builder3.OpenElement(390, "p"); 
									__builder3.AddAttribute(391, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(392, "<strong b-oon8ntiv82>Z poptávky:</strong> "); 
					__builder3.AddContent(393, item.ORDER_PuvodniPoptavkaCislo); 
					__builder3.CloseElement(); 
					}

					// The customer note follows the same rule: it is skipped when null, empty or
					// whitespace only.
					if (!string.IsNullOrWhiteSpace(item?.USER_Poznamka))
					{
					__builder3.OpenElement(394, "p"); 
									__builder3.AddAttribute(395, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(396, "<strong b-oon8ntiv82>Poznámka:</strong> "); 
					__builder3.AddContent(397, item.USER_Poznamka); 
					__builder3.CloseElement(); 
					}

					// The sales representative's statement date uses the same null-safe pattern
					// and fixed date format as the due date above.
					if (item is { OZ_DatumVyjadreni: not null })
					{
					__builder3.OpenElement(398, "p"); 
									__builder3.AddAttribute(399, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(400, "<strong b-oon8ntiv82>Datum vyjádření OZ:</strong> "); 
					__builder3.AddContent(401, item.OZ_DatumVyjadreni.Value.ToString("dd.MM.yyyy")); 
					__builder3.CloseElement(); 
					}

					if (!string.IsNullOrWhiteSpace(item?.OZ_Jmeno))
					{
					__builder3.OpenElement(402, "p"); 
									__builder3.AddAttribute(403, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(404, "<strong b-oon8ntiv82>Obchodní zástupce:</strong> "); 
					__builder3.AddContent(405, item.OZ_Jmeno); 
					__builder3.CloseElement(); 
					}

					if (!string.IsNullOrWhiteSpace(item?.OZ_VyjadreniText))
					{
					__builder3.OpenElement(406, "p"); 
									__builder3.AddAttribute(407, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(408, "<strong b-oon8ntiv82>OZ:</strong> "); 
					__builder3.AddContent(409, item.OZ_VyjadreniText); 
					__builder3.CloseElement(); 
					}

					// The internal statement text is rendered only in Developer or Administrator
					// mode. Other users still see the public statement text rendered just above.
					if (_globalData.MOD_APLIKACE__AppUserMode is AppUserMode.Developer or AppUserMode.Administrator)
					{
						if (!string.IsNullOrWhiteSpace(item?.OZ_VyjadreniInterniText))
						{
						__builder3.OpenElement(410, "p"); 
									__builder3.AddAttribute(411, "b-oon8ntiv82"); 
						__builder3.AddMarkupContent(412, "<strong b-oon8ntiv82>OZ (interní):</strong> "); 
						__builder3.AddContent(413, item.OZ_VyjadreniInterniText); 
						__builder3.CloseElement(); 
						}

					}

					// The logistics statement is public and is shown to every user mode whenever
					// it has text.
					if (!string.IsNullOrWhiteSpace(item?.LOGISTIK_VyjadreniText))
					{
					__builder3.OpenElement(414, "p"); 
									__builder3.AddAttribute(415, "b-oon8ntiv82"); 
					__builder3.AddMarkupContent(416, "<strong b-oon8ntiv82>Logistika:</strong> "); 
					__builder3.AddContent(417, item.LOGISTIK_VyjadreniText); 
					__builder3.CloseElement(); 
					}

					// The same mode check is repeated on its own here, so each internal field
					// keeps its position directly after its public counterpart.
					if (_globalData.MOD_APLIKACE__AppUserMode is AppUserMode.Developer or AppUserMode.Administrator)
					{
						if (!string.IsNullOrWhiteSpace(item?.LOGISTIK_VyjadreniInterniText))
						{
						__builder3.OpenElement(418, "p"); 
									__builder3.AddAttribute(419, "b-oon8ntiv82"); 
						__builder3.AddMarkupContent(420, "<strong b-oon8ntiv82>Logistika (interní):</strong> "); 
						__builder3.AddContent(421, item.LOGISTIK_VyjadreniInterniText); 
						__builder3.CloseElement(); 
						}

					}

					// This closes the detail-info-compact div. Every opened element must be closed
					// in reverse order, or the remaining markup would nest inside the header.
					__builder3.CloseElement(); 
					__builder3.AddMarkupContent(422, "\r\n\r\n                                ");
					__builder3.OpenElement(423, "div"); 
					__builder3.AddAttribute(424, "class", "detail-grid-wrapper"); 
									__builder3.AddAttribute(425, "b-oon8ntiv82"); 
															// Rows come straight from the order's lines; with a
															// null or non-order argument the grid receives null.
															__builder3.OpenComponent<SfGrid<ObjednavkaRadekItem>>(426);
															__builder3.AddComponentParameter(427, "DataSource", (objednavka as PRITENIX.DATA.ObjednavkaItem)?.Radky);
															// RowHeight is a double parameter, so the literal
															// 24d is used. Selection is off, while resizing,
															// sorting and scrolling are on.
															__builder3.AddComponentParameter(428, "AllowResizing", true);
															__builder3.AddComponentParameter(429, "AllowSelection", false);
															__builder3.AddComponentParameter(430, "AllowSorting", true);
															__builder3.AddComponentParameter(431, "AllowScrolling", true);
															__builder3.AddComponentParameter(432, "EnableAltRow", true);
															__builder3.AddComponentParameter(433, "RowHeight", 24d);
															// The grid's ChildContent carries its configuration
															// components: text wrapping, templates and column
															// definitions, in that order.
															__builder3.AddAttribute(434, "ChildContent", (RenderFragment)((__builder4) => {
																					__builder4.OpenComponent<global::Syncfusion.Blazor.Grids.GridTextWrapSettings>(435);
						// WrapMode.Both wraps both header text and cell text instead of clipping
						// them.
						__builder4.AddComponentParameter(436, "WrapMode", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.WrapMode.Both));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(437, "\r\n\r\n                                        ");
						__builder4.OpenComponent<global::Syncfusion.Blazor.Grids.GridTemplates>(438);
						// The grid shows this template when it has no records to display, which
						// covers both an order without lines and the null data source from a
						// non-order argument. The template context is not used.
						__builder4.AddAttribute(439, "EmptyRecordTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Syncfusion.Blazor.Grids.EmptyRecordTemplateContext>)((context) => (__builder5) =>
						{
							__builder5.OpenComponent<COMPONENT_EmptyGrid>(440);
							__builder5.AddComponentParameter(441, "Compact", true);
							__builder5.AddComponentParameter(442, "Eyebrow", "Položky objednávky");
							__builder5.AddComponentParameter(443, "Title", "Objednávka neobsahuje žádné položky");
							__builder5.AddComponentParameter(444, "Description", "K tomuto dokladu nejsou v aktuálních datech evidované žádné řádky.");
							__builder5.AddComponentParameter(445, "IconCssClass", "fas fa-list-ul");
							__builder5.CloseComponent();
						}
						));
						__builder4.CloseComponent();
						__builder4.AddMarkupContent(446, "\r\n\r\n                                        ");
						__builder4.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumns>(447);
						__builder4.AddAttribute(448, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
						{
							// Field strings bind to ObjednavkaRadekItem properties by name, so
							// renaming a property requires changing these strings too. The ID
							// column is defined but hidden.
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(449);
							__builder5.AddComponentParameter(450, "Field", "Product_POHODA_ID");
							__builder5.AddComponentParameter(451, "HeaderText", "ID");
							__builder5.AddComponentParameter(452, "Visible", false);
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(453, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(454);
							__builder5.AddComponentParameter(455, "Field", "Product_POHODA_Katalog");
							__builder5.AddComponentParameter(456, "HeaderText", "Katalog");
							__builder5.AddComponentParameter(457, "Width", "75px");
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(458, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(459);
							__builder5.AddComponentParameter(460, "Field", "Text");
							__builder5.AddComponentParameter(461, "HeaderText", "Popis");
							__builder5.AddComponentParameter(462, "Width", "180px");
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(463, "\r\n                                            \r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(464);
							__builder5.AddComponentParameter(465, "Field", "OUTPUT_POHODA_KcJedn");
							__builder5.AddComponentParameter(466, "HeaderText", "Cena jednotková");
							// Format "C" shows the value as currency using the grid's culture.
							__builder5.AddComponentParameter(467, "Format", "C");
							__builder5.AddComponentParameter(468, "Width", "110px");
							__builder5.AddComponentParameter(469, "TextAlign", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.TextAlign.Center));
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(470, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(471);
							__builder5.AddComponentParameter(472, "Field", "Mnozstvi");
							__builder5.AddComponentParameter(473, "HeaderText", "Množství");
							// Format "N0" shows quantities with no decimal places, so 12.6 appears
							// as a whole number.
							__builder5.AddComponentParameter(474, "Format", "N0");
							__builder5.AddComponentParameter(475, "MinWidth", "110px");
							__builder5.AddComponentParameter(476, "Width", "110px");
							__builder5.AddComponentParameter(477, "TextAlign", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.TextAlign.Center));
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(478, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(479);
							__builder5.AddComponentParameter(480, "Field", "Jednotka");
							__builder5.AddComponentParameter(481, "HeaderText", "M.j.");
							__builder5.AddComponentParameter(482, "Width", "60px");
							__builder5.AddComponentParameter(483, "TextAlign", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.TextAlign.Center));
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(484, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(485);
							__builder5.AddComponentParameter(486, "Field", "OUTPUT_POHODA_PriceNoTax");
							__builder5.AddComponentParameter(487, "HeaderText", "Cena bez DPH");
							__builder5.AddComponentParameter(488, "Format", "C");
							__builder5.AddComponentParameter(489, "Width", "110px");
							__builder5.AddComponentParameter(490, "TextAlign", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.TextAlign.Center));
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(491, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(492);
							__builder5.AddComponentParameter(493, "Field", "Polozka_Pozadovana_Cena");
							__builder5.AddComponentParameter(494, "HeaderText", "Poptávaná cena");
							__builder5.AddComponentParameter(495, "Format", "C");
							__builder5.AddComponentParameter(496, "Width", "110px");
							__builder5.AddComponentParameter(497, "TextAlign", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.TextAlign.Center));
							// The flags computed at the top decide the visibility of this column
							// and the next two. Without flags, all three columns would show for
							// every order even when empty.
							__builder5.AddComponentParameter(498, "Visible", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(infos["Polozka_Pozadovana_Cena"]));
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(499, "\r\n\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(500);
							__builder5.AddComponentParameter(501, "Field", "Polozka_Pozadovana_Sleva_Procenta");
							__builder5.AddComponentParameter(502, "HeaderText", "Požadovaná sleva");
							__builder5.AddComponentParameter(503, "Width", "100px");
							__builder5.AddComponentParameter(504, "TextAlign", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(global::Syncfusion.Blazor.Grids.TextAlign.Center));
							__builder5.AddComponentParameter(505, "Visible", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(infos["Polozka_Pozadovana_Sleva_Procenta"]));
							__builder5.CloseComponent();
							__builder5.AddMarkupContent(506, "\r\n                                            ");
							__builder5.OpenComponent<global::Syncfusion.Blazor.Grids.GridColumn>(507);
							__builder5.AddComponentParameter(508, "Field", "Polozka_Poznamka_Zakaznik");
							__builder5.AddComponentParameter(509, "HeaderText", "Poznámka");
							__builder5.AddComponentParameter(510, "Width", "400px");
							__builder5.AddComponentParameter(511, "Visible", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(infos["Polozka_Poznamka_Zakaznik"]));
							// The Template replaces the default cell rendering for the note
							// column. The context arrives as object and is cast with as, so an
							// unexpected context renders an empty div rather than throwing. The
							// note text goes through AddContent and is encoded.
							__builder5.AddAttribute(512, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<object>)((context) => (__builder6) =>
							{
								var radek = context as ObjednavkaRadekItem;
								__builder6.OpenElement(513, "div"); 
								__builder6.AddAttribute(514, "class", "sfgrid-header-no-break_space_size12"); 
								__builder6.AddAttribute(515, "b-oon8ntiv82"); 
								__builder6.AddContent(516, radek?.Polozka_Poznamka_Zakaznik); 
								__builder6.CloseElement();
							}
							));
							__builder5.CloseComponent();
						}
						));
						__builder4.CloseComponent();
					}
					));
					// This closes the grid component, then the detail-grid-wrapper div, then the
					// outer detail-container div, mirroring the order in which they were opened.
					__builder3.CloseComponent();
					__builder3.CloseElement(); 
					__builder3.CloseElement(); 
			} 
	}
}
