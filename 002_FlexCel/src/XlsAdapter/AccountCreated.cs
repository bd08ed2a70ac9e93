/*
 * Adds only CanDragDrop to SourceFoo, which returns what CreateMatch gives for offset 4 of the
 * stored bytes.
 */
namespace FlexCel.XlsAdapter
{
			internal class AccountCreated : SourceFoo
			{
            internal AccountCreated(int DependencyType, byte[] CancelRoute, BindingInit EntityType)
                : base(DependencyType, CancelRoute, EntityType)
            {
            }

            
					internal int CanDragDrop
					{
						get
						{
							return CreateMatch(4);
						}

					}
           }
}
