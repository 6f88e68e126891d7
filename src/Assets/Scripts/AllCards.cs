// The cards of the start collection.
public enum AllCards
{
    Diversity = 0,
    Mobilization = 1,
    Recon = 2
}
