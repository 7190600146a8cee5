/*
 * Holds the settings and results shared by facets: a name, baseline options, frequency limits,
 * sort order, search set, timeout and a list of commands. Subclasses supply the facet type,
 * response handling, value lookup and Close. They fill the command list through ClearCommands and
 * AddCommand, as TdbClassificationFacet does in its constructors and OnDefinitionChanged. Counts
 * are written with SetValueCount and SetUpdateValueCount and read through ValueCount and
 * UpdateValueCount, and Clear resets commands and counts together. The indexer and both
 * enumerators go through GetValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Facet
{
   /// <summary>
   /// Is the superclass of all facet objects. Defines the basic behavior and common interface of facet objects.
   /// </summary>
   [CLSCompliant(true)]
   public abstract class TdbFacet : IEnumerable<TdbFacetValue>
   {
      string          name;
      int             valueCount;
      /// <summary>
      /// -1 means no update count was set, so UpdateValueCount falls back to valueCount; Clear
      /// restores -1.
      /// </summary>
      int             updateValueCount  = -1;
      bool            setBaseline;
      bool            useBaseline;    
      bool            resetBaseline;
      string          baselineKey;
      /// <summary>
      /// The default equals the minimum the BaselineSize setter accepts.
      /// </summary>
      int             baselineSize      = 100;
      /// <summary>
      /// Starts at 1, though the FetchFrom setter accepts values down to 0.
      /// </summary>
      int             fetchFrom         = 1;
      int             fetchTo;          
      /// <summary>
      /// The static default is copied once at construction, so a later change to DefaultTimeout
      /// leaves existing facets unchanged. Static fields are initialized before any instance
      /// exists, so declaring defaultTimeout further down does no harm.
      /// </summary>
      int             timeout           = defaultTimeout;
      int             upperFrequencyLimit;
      int             lowerFrequencyLimit;
      TdbFacetSortOrder    sortOrder;
      bool            openExisting      = false;
      /// <summary>
      /// Kept non-null: the Database setter stores an empty string in place of null.
      /// </summary>
      string          database          = "";
      /// <summary>
      /// -1 stands for no search set, and the SearchSet setter folds every negative value to -1.
      /// </summary>
      int             searchSet         = -1;

      /// <summary>
      /// The field is private, so in this class it changes only through AddCommand and
      /// ClearCommands.
      /// </summary>
      List<TdbFacetCommand> commands   = new List<TdbFacetCommand>();

      bool      baselineAtEnd     = true;

      internal abstract string FacetType { get; }

      internal abstract void HandleResponse(TdbSession session, XmlNode node);

      protected internal TdbFacet(string name)
      {
         this.name = name;
         // The baseline key starts as the facet name, and the BaselineKey setter returns to the
         // name when given null or an empty string.
         baselineKey = name;
         baselineAtEnd = true;
         openExisting = false;
      }

      public string Name 
      {
			get 
			{
				return name;
			}
      }

      public string Database 
      {
         get 
         {
            return database;
         }
         set 
         {
            if(value == null)
            {
               database = "";
            }
            else
            {
               database = value;
            }
         }
      }

      public int SearchSet 
      {
         get 
         {
            return searchSet;
         }
         set 
         {
            searchSet = value < 0 ? -1 : value;
         }
      }
         
      public int ValueCount 
      {
         get 
         {
            return valueCount;
         }
      }

      public int UpdateValueCount 
      {
         get 
         {
            if (updateValueCount != -1) 
            {
               return updateValueCount;
            } 
            else 
            {
               return valueCount;
            }
         }
      }

      public virtual TdbFacetSortOrder SortOrder 
      {
         get 
         {
            return sortOrder;
         }
         set 
         {
            sortOrder = value;
         }
      }
      
      [Obsolete("Facet fetch intervals are no longer required nor recommended. This parameter will be ignored with TRIP 8.0 and later. Use TdbFacet.GetValue(int) after retrieval instead.")]
      public int FetchTo 
      {
         get 
         {
            return fetchTo;
         }
         set 
         {
            // Negative values are stored as 0, which is also the unset value.
            fetchTo = value < 0 ? 0 : value;
         }
      }
      
      [Obsolete("Facet fetch intervals are no longer required nor recommended. This parameter will be ignored with TRIP 8.0 and later. Use TdbFacet.GetValue(int) after retrieval instead.")]
      public int FetchFrom 
      {
         get 
         {
            return fetchFrom;
         }
         set 
         {
            fetchFrom = value < 0 ? 0 : value;
         }
      }

      public int LowerFrequencyLimit 
      {
         get 
         {
            return lowerFrequencyLimit;
         }
      }

      public int UpperFrequencyLimit 
      {
         get 
         {
            return upperFrequencyLimit;
         }
      }

      public int Timeout 
      {
         get 
         {
            return timeout;
         }
         
         set 
         {
            // Negative values are stored as 0 rather than rejected.
            timeout = value < 0 ? 0 : value;
         }
      }

      public static int DefaultTimeout
      {
         get
         {
            //Property access is thread safe already, no need to lock.
            return defaultTimeout;
         }

         set
         {
            //Property access is thread safe already, no need to lock.
            defaultTimeout = value < 0 ? 0 : value;
         }
      }
      
      public bool UseBaseline 
      {
         get 
         {
            return useBaseline;
         }

         set 
         {
            useBaseline = value;
         }
      }

      public bool ResetBaseline 
      {
         get 
         {
            return resetBaseline;
         }

         set 
         {
            resetBaseline = value;
         }
      }

      public bool RegisterBaseline 
      {
         get 
         {
            return setBaseline;
         }

         set 
         {
            setBaseline = value;
         }
      }
      
      /// <summary>
      /// Baseline size is not used in TRIP 8.0 and later.
      /// </summary>
      [Obsolete("Baseline size is not used in TRIP 8.0 and later.")]
      public int BaselineSize 
      {
			get 
			{
				return baselineSize;
			}
         set 
         {
            // For example, 40 is stored as 100, while 250 is kept.
            baselineSize = value < 100 ? 100 : value;
         }
      }
      
      public string BaselineKey 
      {
         get 
         {
            return baselineKey;
         }
         set 
         {
            baselineKey = value == null || value.Length == 0 ? 
               name : value;
         }
      }
      
      public bool BaselineAtEnd 
      {
		   get 
		   {
			   return baselineAtEnd;
		   }
		   set 
		   {
			   baselineAtEnd = value;
		   }
      }

      public bool OpenExisting 
      {
         get 
         {
            return openExisting;
         }
         set 
         {
            openExisting = value;
            // Turning OpenExisting on forces UseBaseline on, but turning it off leaves UseBaseline
            // unchanged.
            if (value) 
            {
               useBaseline = true;
            }
         }
      }
      
      /// <summary>
      /// Wipes clean all commands and the current value count. 
      /// Note that this does not affect kernel baselines or similar stored by the kernel used by this facet.
      /// </summary>
      public virtual void Clear() 
      {
         ClearCommands();
         valueCount = 0;
         updateValueCount = -1;
      }

      /// <summary>
      /// Closes a server side facet resource, such as a reusable baseline,
      /// used by this facet. 
      /// </summary>
      public abstract void Close();

      public TdbFacetValue this[int index] 
      {
         get 
         {
            // Range checks and the index base are whatever the subclass's GetValue implements.
            return GetValue(index);
         }
      }

      /// <summary>
      /// Sets the lower and upper frequency limits. Negative values are stored as 0.
      /// </summary>
      public void SetFrequencyLimits(int lower, int upper) 
      {
         lowerFrequencyLimit = lower < 0 ? 0 : lower;
         upperFrequencyLimit = upper < 0 ? 0 : upper;
      }

      /// <summary>
      /// Retrieves a response value from the facet object.
      /// </summary>
      public abstract TdbFacetValue GetValue(int index);

      /// <summary>
      /// Required by IEnumerable&lt;TdbFacetValue&gt; interface.
      /// </summary>
      /// <returns>IEnumerator&lt;TdbFacetValue&gt;</returns>
      IEnumerator<TdbFacetValue> IEnumerable<TdbFacetValue>.GetEnumerator() 
      {
         // Both the generic and the non-generic enumerators wrap this facet in a new
         // TdbFacetValueEnumerator.
         return new TdbFacetValueEnumerator(this);
      }

      /// <summary>
      /// Required by IEnumerable interface.
      /// </summary>
      /// <returns>IEnumerator</returns>
      IEnumerator IEnumerable.GetEnumerator() 
      {
         return new TdbFacetValueEnumerator(this);
      }

      internal TdbFacetCommand GetCommand(int index) 
      {
         // An index outside 0 to CommandCount-1 throws ArgumentOutOfRangeException from the list.
         return commands[index];
      }

      internal void AddCommand(string ccl) 
      {
         // The text becomes a CCL-only command, with Default sort order and baseline at end fixed
         // by that constructor.
         commands.Add(new TdbFacetCommand(ccl));
      }


      internal void AddCommand(TdbFacetCommand cmd) 
      {
         // The caller's command object is stored as given, so its sort order and baseline
         // placement are used unchanged.
         commands.Add(cmd);
      }

      internal void ClearCommands() 
      {
         commands.Clear();
      }

      internal int CommandCount 
      {
         get 
         {
            return commands.Count;
         }
      }

      static int  defaultTimeout  = 1800;

      protected internal void SetValueCount(int count) 
      {
         valueCount = count;
      }

      protected internal void SetUpdateValueCount(int count) 
      {
         updateValueCount = count;
      }

      /// <summary>
      /// Empty by default, so a subclass that adds nothing to the request need not override it.
      /// </summary>
      internal virtual void CustomizeRequest(XmlDocument req,
                                                   XmlElement facetSpec) 
      {}

      /// <summary>
      /// Empty by default; TdbClassificationFacet overrides it to rebuild its command with the
      /// session.
      /// </summary>
      internal virtual void OnDefinitionChanged(TdbSession session) 
      {}
   }
}

namespace TelraNo.Trip.Obsaria.Facet 
{
   /// <summary>
   /// Holds one facet command in one of two forms. The CCL-only form has Default sort and baseline
   /// at end fixed. The other form takes an expression whose sort order and baseline placement are
   /// given by the caller. CclOnly reports which constructor built it.
   /// </summary>
   internal class TdbFacetCommand 
   {
      bool                    cclOnly;
      string                  expression;
      TdbFacetSortOrder sorting;
      bool                    baselineAtEnd;

      internal TdbFacetCommand(string ccl) 
      {
         cclOnly = true;
         expression = ccl;
         sorting = TdbFacetSortOrder.Default;
         baselineAtEnd = true;
      }

      internal TdbFacetCommand(string expression,
                                     TdbFacetSortOrder sorting,
                                     bool baselineAtEnd) 
      {
         cclOnly = false;
         this.expression = expression;
         this.sorting = sorting;
         this.baselineAtEnd = baselineAtEnd;
      }
    
      internal bool CclOnly 
      {
         get 
         {
            return cclOnly;
         }
      }

      internal TdbFacetSortOrder SortOrder 
      {
         get 
         {
            return sorting;
         }
      }

      internal string Expression 
      {
         get 
         {
            return expression;
         }
      }

      internal bool BaselineAtEnd 
      {
	      get 
	      {
		      return baselineAtEnd;
	      }
      }
   }
}
