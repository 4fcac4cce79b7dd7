// Whether a data-sheet loader that loads a part per frame (tips, object definitions) has more rows to load.
public enum DataLoadStateID
{
    MoreDataToLoad = 0,
    AllDataLoaded = 1,
}
