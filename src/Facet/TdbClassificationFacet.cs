/*
 * Builds the one facet command that asks the server for classification values. Initialize clears
 * earlier commands and, unless OpenExisting is set, composes an expression from the search set,
 * mask and frequency limits. The constructors call it with no session, so the plain form is built.
 * OnDefinitionChanged rebuilds it with the session so the kernel baseline feature can be checked.
 * With that feature, sort order and baseline placement travel in the command object; without it,
 * the sort goes into the expression text.
 */
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Facet
{
   /// <summary>
   /// Facet that retrieves classification values using a CLASS() command.
   /// </summary>
   public class TdbClassificationFacet:TdbFieldTermFacet 
   {
      public TdbClassificationFacet(string facetid):base(facetid, "#")
      {
         Initialize(null);
      }

      public TdbClassificationFacet(string facetid, string mask):base(facetid, mask)
      {
         Initialize(null);
      }

      internal override string FacetType 
      {
         get 
         {
            return "CLASS";
         }
      }

      public override TdbFacetSortOrder SortOrder 
      {
         get 
         {
            return base.SortOrder;
         }
         set
         {
            base.SortOrder = value;
         }
      }

      internal override void OnDefinitionChanged(TdbSession session) 
      {
         base.OnDefinitionChanged(session);
         Initialize(session);
      }

      private void Initialize(TdbSession session) 
      {
         ClearCommands();

         // ClearCommands has already run, so an existing facet ends up with no command at all.
         if (OpenExisting) 
         {
            return;
         }

         bool kernelBaselines = false;
         if (session != null) 
         {
            kernelBaselines = session.SupportsFeature(TdbTripFeature.KernelFacetBaselines);
         }

         string expr = (kernelBaselines ? "" : "{_DIS} ");

         // SearchSet is -1 when unset because the base setter folds any negative value to -1, so
         // set 0 is still written out.
         if (SearchSet >= 0) 
         {
            expr += " {_SXX}=";
            expr += SearchSet;
            expr += " ";
         }

         // A null, empty or all-whitespace Mask falls back to "#", the same mask the one-argument
         // constructor passes.
         string mask = "#";
         if (Mask != null && Mask.Trim().Length > 0) 
         {
            mask = Mask;
         }

         expr = expr + " CLASS(" + mask + ")";

         // A limit of 0 means no bound. Lower 2 with upper 9 appends " {_FRQ}=2 {_FTL} 9", lower 5
         // alone appends " {_FRQ}>=5", and upper 9 alone appends " {_FRQ}<=9".
         if (LowerFrequencyLimit > 0 || UpperFrequencyLimit > 0) 
         {
            expr += " {_FRQ}";
            if (LowerFrequencyLimit > 0 && UpperFrequencyLimit > 0) 
            {
               expr += "=";
               expr += LowerFrequencyLimit;
               expr += " {_FTL} ";
               expr += UpperFrequencyLimit;
            } 
            else if (LowerFrequencyLimit > 0) 
            {
               expr += ">=";
               expr += LowerFrequencyLimit;
            } 
            else 
            {
               expr += "<=";
               expr += UpperFrequencyLimit;
            }
         }

         // Only the kernel form carries SortOrder and BaselineAtEnd, and it does so as command
         // fields rather than expression text.
         if (kernelBaselines) 
         {
            AddCommand(new TdbFacetCommand(expr, SortOrder, BaselineAtEnd));
         } 
         else 
         {
            // Both frequency orders add the frequency sort clause (REVERSED gives its direction);
            // any other order adds nothing.
            switch (SortOrder) 
            {
               case TdbFacetSortOrder.FrequencyAscending:
               case TdbFacetSortOrder.FrequencyDescending:
                  expr += " {_SOR}={_FRQ}";
                  break;
            }
            AddCommand(expr);
         }
      }
   }
}
