/*
 * Base for a sequence of entities that writes itself out along with its attributes. BinaryText
 * must run first: it fills the attribute array, and PostTaskAsync writes nothing while that array
 * is null. PostTaskAsync then writes the attributes, the optional flags and each entity in turn.
 * The other methods forward a call to every non-null entity.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal abstract class ValSeq<TEntity> where TEntity: ProductsModule
    {
        private NancyOwinHost[] CurrentList;        
        protected List<TEntity> ReadByte;
        
        protected ValSeq()
        {
            ReadByte = new List<TEntity>();
        }

        /// <summary>
        /// Drops id, invalid, refreshOnLoad and upgradeOnRefresh from the aliases. This way invalid
        /// comes only from Predecessor and the two refresh flags only from PostTaskAsync's flag, so
        /// none is written twice. Example: aliases id, name and invalid with Predecessor true give
        /// invalid="true" followed by name.
        /// </summary>
        protected void BinaryText(MongoUser PaddingRight, bool Predecessor)            
        {
            List<NancyOwinHost> Names =	new List<NancyOwinHost>(); 
            if (Predecessor) Names.Add(new NancyOwinHost("", "invalid", "true", ""));

			NancyOwinHost[] ExtraAttrs = PaddingRight.GetAliases();
			foreach(NancyOwinHost Attr in ExtraAttrs)
			{				
				if (Attr.EagerMapTypes != "id" && Attr.EagerMapTypes != "invalid" && Attr.EagerMapTypes != "refreshOnLoad" && Attr.EagerMapTypes != "upgradeOnRefresh")
				{
					Names.Add(Attr);
				}
			}
			CurrentList = Names.ToArray();
        }

        internal void PostTaskAsync(JobRunShell FriendlyDate, string PositionTagger, bool OptionValues)
        {
            if (CurrentList == null) return;            
            // SetOffsets comes first and InsertMessage last, bracketing the attributes, flags and
            // entity output in that order.
            FriendlyDate.SetOffsets(PositionTagger, true);

            foreach (NancyOwinHost Attr in CurrentList)
            {
                if (Attr.DockBarTop != "http://www.w3.org/2000/xmlns/") //namespaces are output using WriteStartElement
                {
                    // The stored cacheId value is not written; the value comes from PublicBlobName
                    // instead, so each subclass supplies it at write time.
                    if (Attr.EagerMapTypes == "cacheId")
                    {
                        FriendlyDate.IsDBNull("cacheId", this.PublicBlobName);
                    }
                    else
                    {
                        FriendlyDate.ObjectEvents(Attr.BtnClose, Attr.DockBarTop, Attr.EagerMapTypes, Attr.SchedSignaler);
                    }
                }
            }

            // Writes the two refresh flags that BinaryText kept out of the attribute array.
            if (OptionValues) 
            {
                FriendlyDate.StopReaders("refreshOnLoad", true);
                FriendlyDate.StopReaders("upgradeOnRefresh", true);                
            }

            foreach(TEntity Item in ReadByte) Item.GetSaveSize(FriendlyDate);
            FriendlyDate.InsertMessage();
        }

        internal abstract long PublicBlobName {get;}

        /// <summary>
        /// Skips null entries. MultiPoint, ConfigureProxy and MoveCaretRight share this pattern and
        /// differ only in the entity method they call.
        /// </summary>
        internal void MultiPoint(TXlsCellRange EmptyTemplate, int Nickname, int LinkMetaData, Scanbeam InterfaceType)
        {
            for (int i=0; i< ReadByte.Count;i++)
            {
                TEntity Item = ReadByte[i];
                if (Item != null) Item.GetMatches(EmptyTemplate, Nickname, LinkMetaData, InterfaceType);
            }            
        }

        internal void ConfigureProxy(TXlsCellRange WithHeader, int SupportsMeta, int TriggerFlags, Scanbeam TypeRequested)
        {
            for (int i=0; i< ReadByte.Count;i++)
            {
                TEntity Item = ReadByte[i];
                if (Item != null) Item.UpdateRotation(WithHeader, SupportsMeta, TriggerFlags, TypeRequested);
            }            
        }

        internal void MoveCaretRight(int OpenIdChannel, int IsUnpausing, CommandHandler MaxResults)
        {
            for (int i=0; i< ReadByte.Count;i++)
            {
                TEntity Item = ReadByte[i];
                if (Item != null) Item.SetDescription(OpenIdChannel, IsUnpausing, MaxResults);
            }            
        }
    }
}
