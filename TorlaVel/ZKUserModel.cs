/*
 * Pairs a user with the login entrance; call getUserRole before reading role, and SaveLoggedUser
 * records the login through Helper.logUser, returning its result.
 */
namespace TorlaVel {

public class ZKUserModel {
    public TorlaVelDAL.Entities.ZKUser zkUser = new TorlaVelDAL.Entities.ZKUser();
    public TorlaVelDAL.Entities.Role role = new TorlaVelDAL.Entities.Role();
    public TorlaVelDAL.Entities.Entrance entrance = new TorlaVelDAL.Entities.Entrance();
    public ZKUserModel(TorlaVelDAL.Entities.ZKUser user, TorlaVelDAL.Entities.Entrance zkEntrance) {
        this.zkUser = user;
        this.entrance = zkEntrance;
    }
    
    public void getUserRole() {
        // Leaves role null when no listed role has the user's RoleId; before this runs, role is an
        // empty new Role.
        this.role = System.Linq.Enumerable.FirstOrDefault<TorlaVelDAL.Entities.Role>(System.Linq.Enumerable.Where<TorlaVelDAL.Entities.Role>(TorlaVel.Helper.getRoleList(), t => (t.RoleId == this.zkUser.RoleId)));
    }
    
    public bool SaveLoggedUser() {
        return TorlaVel.Helper.logUser(this.zkUser, this.entrance);
    }
}

}
