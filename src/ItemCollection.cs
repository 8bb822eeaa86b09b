/*
 * A list of ItemModel that adds nothing to List's behaviour.
 */
using System.Collections.Generic;

public class ItemCollection : List<ItemModel>
{
}
