/*
 * Plain data holder for one published item. It has four string fields, and each is exposed through
 * a get/set property that stores and returns the value unchanged. There is no validation and no
 * default other than null.
 */
using UnityEngine;

public class MyWorksPublishItem  {

    string publishItemId;

    string showImaPath;

    string publishTime;

    string publishDes;

    public string PublishItemId
    {
        get
        {
            return publishItemId;
        }

        set
        {
            publishItemId = value;
        }
    }

    public string ShowImaPath
    {
        get
        {
            return showImaPath;
        }

        set
        {
            showImaPath = value;
        }
    }

    public string PublishTime
    {
        get
        {
            return publishTime;
        }

        set
        {
            publishTime = value;
        }
    }

    public string PublishDes
    {
        get
        {
            return publishDes;
        }

        set
        {
            publishDes = value;
        }
    }
}
