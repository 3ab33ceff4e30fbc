using System;

[Serializable]
public class updateinfoRequest
{
    public string name;
    public string email;
    public string address;
    public int mobile;
    public int passport;
    public int gender;
}
