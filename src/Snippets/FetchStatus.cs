/*
 * Lists the states of an ad fetch, from initializing and fetching to served or dismissed.
 */
namespace Snippets
{
    public enum FetchStatus {Initializing, Fetching, Fetched, NoAd, Served, Dismissed}

 
}
