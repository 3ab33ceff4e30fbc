/*
 * On start, sends a room-list request for lobby 7 with type 0.
 */
using UnityEngine;

public class testRequestListRoom : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        listRoom request = new listRoom();
        request.lobbyId = 7;
        request.type = 0;
        TemplateWarpRequestBuilder.listRoom(request);
    }

}
